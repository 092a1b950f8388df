/*
 * Contract for moving one file between a local path and a URI in either direction, with
 * cancellation. Only upload returns a value: an UploadResult whose ContentEtag is non-empty.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System.Threading;

    public interface IFileHttpClient
    {
        //--------------------------------------------------------------
        void DownloadFile(string originalFileName, string localFilePath, string downloadUri, CancellationToken cancellationToken);

        //--------------------------------------------------------------
        UploadResult UploadFile(string originalFileName, string localFilePath, string uploadUri, CancellationToken cancellationToken);
    }
}
