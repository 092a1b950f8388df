namespace JalneTia.PcSync.Logic.Utilities.FileSystem
{
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading;

    using Contracts.FileSystem;

    /// <summary>
    /// HTTP GET with the program's user agent and no authentication. A status other than 2xx or
    /// a network error throws (WebException); a cancelled token stops the transfer.
    /// </summary>
    public class FileDownloader : IFileDownloader
    {
        private readonly string userAgent;

        public FileDownloader(string userAgent)
        {
            this.userAgent = userAgent;
        }

        public string DownloadToString(string downloadUri, Encoding encoding, CancellationToken cancellationToken)
        {
            using (var memory = new MemoryStream())
            {
                this.Download(downloadUri, memory, cancellationToken);
                return encoding.GetString(memory.ToArray());
            }
        }

        /// <summary>
        /// Creates or overwrites the local file.
        /// </summary>
        public void DownloadToLocalFile(string downloadUri, string localFilePath, CancellationToken cancellationToken)
        {
            using (var file = File.Create(localFilePath))
            {
                this.Download(downloadUri, file, cancellationToken);
            }
        }

        private void Download(string downloadUri, Stream destination, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var request = (HttpWebRequest)WebRequest.Create(downloadUri);
            request.UserAgent = this.userAgent;

            using (cancellationToken.Register(request.Abort))
            using (var response = request.GetResponse())
            using (var body = response.GetResponseStream())
            {
                StreamChunks.ForEach(body, (buffer, count) => destination.Write(buffer, 0, count), cancellationToken);
            }
        }
    }
}
