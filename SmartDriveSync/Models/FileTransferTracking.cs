namespace SmartDriveSync.Models
{
    using System;
    using System.IO;
    using SharedCode.Interfaces;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

    /// <summary>
    /// Realisation of the <see cref="IFileTransferTracking"/> that tracks file progress events.
    /// </summary>
    public class FileTransferTracking : IFileTransferTracking
    {
        #region Fields

        private readonly ITrackingService trackingService;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTransferTracking"/> class.
        /// </summary>
        /// <param name="trackingService">
        /// The tracking service.
        /// </param>
        public FileTransferTracking(ITrackingService trackingService)
        {
            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.trackingService = trackingService;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Tracks a file transfer progress.
        /// </summary>
        /// <param name="progress">The file progress to track.</param>
        public void TrackFileTransfer(FileHttpClientProgress progress)
        {
            // Only the Succeeded state is tracked, so each transfer produces one event no matter
            // how many progress updates it sends.
            if (progress.State != FileHttpClientProgress.TransferState.Succeeded)
            {
                return;
            }

            string eventName = progress.Mode == FileHttpClientProgress.TransferMode.Download ? "event.traffic.download" : "event.traffic.upload";
            // TotalBytes and the extension form a query-style string, e.g.
            // "bytescount=1024&fileext=pdf". The extension is filtered below so it cannot add
            // separators of its own.
            string customVariables = string.Format("bytescount={0}&fileext={1}", progress.TotalBytes, GetNormalizedFileExtension(progress.FileName));

            this.trackingService.TrackEvent(eventName, customVariables);
        }

        /// <summary>
        /// Returns the extension without its dot and in lower case, e.g. "Report.PDF" gives "pdf".
        /// A name without an extension, or a null name, gives an empty string, which leaves fileext
        /// empty.
        /// </summary>
        private static string GetNormalizedFileExtension(string fileName)
        {
            string fileExtension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(fileExtension))
            {
                return string.Empty;
            }

            // Substring(1) drops the leading dot. The empty check above guarantees the dot is
            // there.
            fileExtension = fileExtension.Substring(1).ToLowerInvariant();

            // These characters are removed because they break HTTP requests (e.g. "&", "#", "=").
            fileExtension = fileExtension.Replace("&", string.Empty);
            fileExtension = fileExtension.Replace("#", string.Empty);
            fileExtension = fileExtension.Replace("=", string.Empty);

            return fileExtension;
        }

        #endregion // Methods
    }
}
