/*
 * Downloads from a URI, either into a string decoded with the given encoding or into a local file,
 * and both calls take a cancellation token.
 */
using System.Text;
using System.Threading;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem
{
    public interface IFileDownloader
    {
        string DownloadToString(string downloadUri, Encoding encoding, CancellationToken cancellationToken);

        void DownloadToLocalFile(string downloadUri, string localFilePath, CancellationToken cancellationToken);
    }
}
