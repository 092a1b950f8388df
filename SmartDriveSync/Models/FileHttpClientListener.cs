namespace SmartDriveSync.Models
{
    using System;
    using System.Windows;
    using NLog;
    using SharedCode.Interfaces;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

    /// <summary>
    /// Realisation of the <see cref="IFileHttpClientListener"/> that tracks and notifies about file transfer progress.
    /// </summary>
    public class FileHttpClientListener : IFileHttpClientListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Fields

        private readonly IFileTransferTracking fileTransferTracking;
        private readonly ITimeProvider timeProvider;
        private readonly IBranding branding;
        private readonly IFileProgressDisplayTextListener fileProgressDisplayTextListener;
        private readonly IByteUnitsFormatter byteUnitsFormatter;

        private string displayText;
        private DateTime lastUpdateTime;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileHttpClientListener"/> class.
        /// </summary>
        /// <param name="fileTransferTracking">
        /// The file transfer tracking.
        /// </param>
        /// <param name="timeProvider">
        /// The time provider.
        /// </param>
        /// <param name="branding">
        /// The branding.
        /// </param>
        /// <param name="fileProgressDisplayTextListener">
        /// The file progress display text listener.
        /// </param>
        /// <param name="byteUnitsFormatter">
        /// The byte units formatter.
        /// </param>
        public FileHttpClientListener(
            IFileTransferTracking fileTransferTracking,
            ITimeProvider timeProvider,
            IBranding branding,
            IFileProgressDisplayTextListener fileProgressDisplayTextListener,
            IByteUnitsFormatter byteUnitsFormatter)
        {
            Logger.Info("+++");
            if (fileTransferTracking == null)
            {
                throw new ArgumentNullException("fileTransferTracking");
            }

            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (fileProgressDisplayTextListener == null)
            {
                throw new ArgumentNullException("fileProgressDisplayTextListener");
            }

            if (byteUnitsFormatter == null)
            {
                throw new ArgumentNullException("byteUnitsFormatter");
            }

            this.fileTransferTracking = fileTransferTracking;
            this.timeProvider = timeProvider;
            this.branding = branding;
            this.fileProgressDisplayTextListener = fileProgressDisplayTextListener;
            this.byteUnitsFormatter = byteUnitsFormatter;

            displayText = string.Empty;
            lastUpdateTime = DateTime.MinValue;
            Logger.Info("---");
        }
        #endregion // Constructors

        #region Event Handlers

        /// <summary>
        /// Handle the progress changed event.
        /// </summary>
        /// <param name="newProgress">
        /// The new progress.
        /// </param>
        public void FileHttpClientProgressChanged(FileHttpClientProgress newProgress)
        {
            // Tracking runs before throttling, so the Succeeded update always reaches it even when
            // it falls inside the throttle window.
            this.fileTransferTracking.TrackFileTransfer(newProgress);

            if (this.PreventTooFrequentUpdates(newProgress))
            {
                return;
            }

            this.DispatchToUiThread(newProgress);
        }

        /// <summary>
        /// Returns true to drop an update. Only InProgress updates arriving less than 20 ms
        /// after the last accepted one are dropped. Any other state always passes and restarts the
        /// window. Because lastUpdateTime starts at DateTime.MinValue, the first update always
        /// passes.
        /// </summary>
        private bool PreventTooFrequentUpdates(FileHttpClientProgress newProgress)
        {
            DateTime now = this.timeProvider.Now;
            if ((now - this.lastUpdateTime).TotalMilliseconds < 20)
            {
                if (newProgress.State == FileHttpClientProgress.TransferState.InProgress)
                {
                    return true;
                }
            }

            // Only accepted updates move the window. With updates every 5 ms, those at 0, 20 and
            // 40 ms get through.
            this.lastUpdateTime = now;

            return false;
        }

        /// <summary>
        /// The display text is changed only on the WPF dispatcher thread. Updates from other
        /// threads are queued there with BeginInvoke and applied asynchronously.
        /// </summary>
        private void DispatchToUiThread(FileHttpClientProgress newProgress)
        {
            Application app = Application.Current;
            // During shutdown Application.Current can be null, and the update is then dropped.
            if (app == null)
            {
                Logger.Debug("cannot further process this notification (app already expired).");
                return;
            }

            if (app.Dispatcher.CheckAccess())
            {
                this.UpdateDisplayText(newProgress);
            }
            else
            {
                app.Dispatcher.BeginInvoke(new Action(() => this.UpdateDisplayText(newProgress)));
            }
        }

        private void UpdateDisplayText(FileHttpClientProgress newProgress)
        {
            // A finished transfer (succeeded or failed) clears the text, so the listener is told
            // there is no transfer left to show.
            if (newProgress.State != FileHttpClientProgress.TransferState.InProgress)
            {
                this.displayText = string.Empty;
            }
            else
            {
                string translationIndex = newProgress.Mode == FileHttpClientProgress.TransferMode.Download
                                          ? "ProgressDownloadFormatString"
                                          : "ProgressUploadFormatString";

                // The branding format receives the formatted TotalBytes as {0} and
                // RelativeProgress as {1}.
                string formatString = this.branding.GetBrandingValue<string>(translationIndex);

                string size = this.byteUnitsFormatter.Format(newProgress.TotalBytes);

                this.displayText = string.Format(formatString, size, newProgress.RelativeProgress);
            }

            // The listener is notified on every accepted update, even when the text did not
            // change.
            this.fileProgressDisplayTextListener.FileProgressDisplayTextChanged(this.displayText);
        }

        #endregion // Event Handlers
    }
}
