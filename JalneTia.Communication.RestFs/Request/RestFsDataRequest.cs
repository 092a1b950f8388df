/*
 * Extends RestFsRequest with settable blob id, download token and download URI strings.
 */
namespace JalneTia.Communication.RestFs.Request
{
    public class RestFsDataRequest : RestFsRequest
    {
        public string BlobId { get; set; }

        public string DownloadToken { get; set; }

        public string DownloadUri { get; set; }
    }
}
