/*
 * Streams a file's bytes between disk and the server with plain HttpClient calls and reports
 * progress along the way. Each public method creates a TransferProgress and runs the whole
 * transfer inside its Run. On any throw, the listener gets Failed and the exception is rethrown.
 * Once the transfer returns, the listener gets Succeeded. Start must come before any Copy, because
 * it sets the total and resets the count. Download and upload both count bytes through the same
 * Copy loop; the upload reaches it through ProgressContent while HttpClient writes the request
 * body.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using JalneTia.Communication.RestFs.Representations;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;

namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// Moves file content to and from the addresses the server hands out. An upload is one PUT of
    /// the whole file with its content hash in the X-UI-CDASH64 header; the server answers with
    /// the resource, whose content etag is the upload's result. The listener hears InProgress
    /// while bytes move, then Succeeded or Failed.
    /// </summary>
    public class FileHttpClient : IFileHttpClient
    {
        internal const string CdashHeaderName = "X-UI-CDASH64";

        /// <summary>
        /// This is the number of bytes per read in Copy, and each non-empty read gives one
        /// InProgress report. If every read fills the buffer, a 1,000,000-byte file gives 13
        /// reports: 12 full chunks and one of 16,960 bytes.
        /// </summary>
        private const int BufferSize = 81920;

        private readonly IRestFsContext context;
        private readonly IFileCdashComputer fileCdashComputer;
        private readonly IRestFsResponseParser responseParser;
        private readonly IFileHttpClientListener listener;
        private readonly System.Net.Http.HttpClient httpClient;

        public FileHttpClient(IRestFsContext context, IFileCdashComputer fileCdashComputer, IRestFsResponseParser responseParser, IFileHttpClientListener listener)
        {
            // Every dependency is required, and the first null one is named in the exception.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (fileCdashComputer == null)
            {
                throw new ArgumentNullException("fileCdashComputer");
            }

            if (responseParser == null)
            {
                throw new ArgumentNullException("responseParser");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            this.context = context;
            this.fileCdashComputer = fileCdashComputer;
            this.responseParser = responseParser;
            this.listener = listener;
            // Large files take long; a transfer ends by its token, not by a time-out.
            this.httpClient = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        }

        public void DownloadFile(string originalFileName, string localFilePath, string downloadUri, CancellationToken cancellationToken)
        {
            var progress = new TransferProgress(this.listener, originalFileName, FileHttpClientProgress.TransferMode.Download);
            progress.Run(() =>
            {
                // The response is sent with ResponseHeadersRead, so the body is streamed into the
                // file chunk by chunk instead of being buffered in memory first. This is what lets
                // Copy report progress as the bytes arrive.
                using (HttpRequestMessage message = RestFsHttpTransport.CreateRequest(HttpMethod.Get, downloadUri, this.context))
                using (HttpResponseMessage response = RestFsHttpTransport.Send(this.httpClient, message, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    // The status is checked before the local file is opened, so an error answer
                    // does not create or truncate the file at localFilePath. No body is passed
                    // here, so the exception's message is the detailed status header or empty.
                    RestFsHttpTransport.ThrowIfNotSuccess(response, string.Empty);
                    // A missing Content-Length gives a total of 0. InProgress reports then show 0
                    // as the total while the count grows, and the Succeeded report takes the
                    // counted bytes as its total.
                    progress.Start((ulong)(response.Content.Headers.ContentLength ?? 0));
                    using (Stream source = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    using (Stream target = new FileStream(localFilePath, FileMode.Create, FileAccess.Write))
                    {
                        progress.Copy(source, target, cancellationToken);
                    }
                }
            });
        }

        public UploadResult UploadFile(string originalFileName, string localFilePath, string uploadUri, CancellationToken cancellationToken)
        {
            var progress = new TransferProgress(this.listener, originalFileName, FileHttpClientProgress.TransferMode.Upload);
            UploadResult uploadResult = null;
            progress.Run(() =>
            {
                // The hash reads the file before the stream that sends it is opened, and it
                // honours the same token. A throw here ends in Failed with a total of 0, because
                // Start has not run yet.
                Cdash cdash = this.fileCdashComputer.ComputeCdash(localFilePath, cancellationToken);
                // FileShare.Read lets other readers open the file during the upload but refuses
                // writers.
                using (Stream source = new FileStream(localFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (HttpRequestMessage message = RestFsHttpTransport.CreateRequest(HttpMethod.Put, uploadUri, this.context))
                {
                    // The total is the file's length when it is opened.
                    progress.Start((ulong)source.Length);
                    message.Headers.TryAddWithoutValidation(CdashHeaderName, cdash.Cdash64);
                    // HttpClient pulls the body through ProgressContent as it sends, so InProgress
                    // reports follow the bytes actually written to the request.
                    message.Content = new ProgressContent(source, progress, cancellationToken);
                    using (HttpResponseMessage response = RestFsHttpTransport.Send(this.httpClient, message, HttpCompletionOption.ResponseContentRead, cancellationToken))
                    {
                        // The body is read before the status check so that it can become the
                        // exception's message when the answer has no detailed status header.
                        string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        RestFsHttpTransport.ThrowIfNotSuccess(response, body);
                        ResourceDataWrapper resource = this.responseParser.Parse<ResourceDataWrapper>(body);
                        // An empty body, or an answer without a ui:fs part, gives a result whose
                        // etag is null instead of an exception.
                        uploadResult = new UploadResult(resource == null || resource.UiFs == null ? null : resource.UiFs.ContentETag);
                    }
                }
            });
            // This line is reached only when Run did not throw, so uploadResult has been set
            // inside the lambda.
            return uploadResult;
        }

        /// <summary>
        /// Counts the bytes of one transfer and tells the listener.
        /// </summary>
        private sealed class TransferProgress
        {
            private readonly IFileHttpClientListener listener;
            private readonly string fileName;
            private readonly FileHttpClientProgress.TransferMode mode;
            /// <summary>
            /// This stays 0 until Start, and it is also what a Failed report carries as the total.
            /// </summary>
            private ulong totalBytes;
            private ulong transmittedBytes;

            internal TransferProgress(IFileHttpClientListener listener, string fileName, FileHttpClientProgress.TransferMode mode)
            {
                this.listener = listener;
                this.fileName = fileName;
                this.mode = mode;
            }

            internal void Run(Action transfer)
            {
                try
                {
                    transfer();
                }
                catch (Exception)
                {
                    this.Report(FileHttpClientProgress.TransferState.Failed);
                    throw;
                }

                this.Report(FileHttpClientProgress.TransferState.Succeeded);
            }

            internal void Start(ulong total)
            {
                this.totalBytes = total;
                this.transmittedBytes = 0;
                this.Report(FileHttpClientProgress.TransferState.InProgress);
            }

            internal void Copy(Stream source, Stream target, CancellationToken token)
            {
                var buffer = new byte[BufferSize];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Cancellation is checked after each read and before the write, so a cancel
                    // stops without writing the chunk just read. The final read of 0 bytes ends
                    // the loop without a check.
                    token.ThrowIfCancellationRequested();
                    target.Write(buffer, 0, read);
                    this.transmittedBytes += (ulong)read;
                    this.Report(FileHttpClientProgress.TransferState.InProgress);
                }
            }

            private void Report(FileHttpClientProgress.TransferState state)
            {
                // A Succeeded report takes the count as its total, so a finished transfer always
                // shows total equal to transmitted, even when Start was given 0.
                ulong total = state == FileHttpClientProgress.TransferState.Succeeded ? this.transmittedBytes : this.totalBytes;
                this.listener.FileHttpClientProgressChanged(new FileHttpClientProgress(this.fileName, this.mode, state, total, this.transmittedBytes));
            }
        }

        /// <summary>
        /// The file as a request body, counted as it is sent.
        /// </summary>
        private sealed class ProgressContent : HttpContent
        {
            private readonly Stream source;
            private readonly TransferProgress progress;
            private readonly CancellationToken token;

            internal ProgressContent(Stream source, TransferProgress progress, CancellationToken token)
            {
                this.source = source;
                this.progress = progress;
                this.token = token;
                this.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }

            protected override Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext transportContext)
            {
                // The copy runs synchronously and returns a completed task, so progress reports
                // run on the thread that sends the request.
                this.progress.Copy(this.source, stream, this.token);
                return Task.FromResult(0);
            }

            protected override bool TryComputeLength(out long length)
            {
                // This gives the stream's length when HttpClient asks, so the request carries a
                // Content-Length header.
                length = this.source.Length;
                return true;
            }
        }
    }
}
