/*
 * Reacts to the result of a folder share action by showing a tray balloon on the WPF UI thread. On
 * success it copies the share link to the clipboard, records a tracking event and shows an info
 * balloon whose click opens the link. On failure it logs the exception, records a tracking error
 * and shows an error balloon. The balloon text comes from a branding format string filled with the
 * share name, which is shortened so the whole text stays within 255 characters.
 */
namespace SmartDriveSync.Models
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Hardcodet.Wpf.TaskbarNotification;
    using NLog;
    using SharedCode.Interfaces;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using SmartDriveSync.Interfaces;

    /// <summary>
    /// Realisation of the <see cref="IFolderShareActionListener"/>.
    /// </summary>
    public class FolderShareActionListener : IFolderShareActionListener
    {
        #region Fields

        private readonly IBalloonViewModel balloonViewModel;
        private readonly IBranding branding;
        private readonly ITrackingService trackingService;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderShareActionListener"/> class.
        /// </summary>
        /// <param name="balloonViewModel">
        /// The balloon view model.
        /// </param>
        /// <param name="branding">
        /// The branding.
        /// </param>
        /// <param name="trackingService">
        /// The tracking.
        /// </param>
        public FolderShareActionListener(
            IBalloonViewModel balloonViewModel,
            IBranding branding,
            ITrackingService trackingService)
        {
            if (balloonViewModel == null)
            {
                throw new ArgumentNullException("balloonViewModel");
            }

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.balloonViewModel = balloonViewModel;
            this.branding = branding;
            this.trackingService = trackingService;
        }

        #endregion // Constructors

        #region Event Handlers

        /// <summary>
        /// Handles folder share actions.
        /// </summary>
        /// <param name="result">
        /// The result of a folder share action execution.
        /// </param>
        public void FolderShareActionExecuted(FolderShareActionResult result)
        {
            Logger.Debug("+++");

            Application app = Application.Current;
            // With no current application, for example during shutdown, the result is dropped
            // without showing or tracking anything.
            if (app == null)
            {
                Logger.Debug("cannot handle this notification (app already expired).");
                return;
            }

            // Off the UI thread, the same method is queued on the dispatcher and runs again from
            // the top there, so the clipboard and balloon calls below only run on the UI thread.
            if (!app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.BeginInvoke(new Action(() => this.FolderShareActionExecuted(result)));
                return;
            }

            string appName = this.branding.GetBrandingValue<string>("ApplicationName");
            // The text is built before branching, and its format key depends on WasSuccessful.
            string balloonText = this.GetFolderShareActionBalloonText(result);

            if (result.WasSuccessful)
            {
                // The link is copied before tracking and before the balloon appears, so it can be
                // pasted even if the balloon is never clicked.
                Clipboard.SetText(result.ShareUri);

                this.trackingService.TrackEvent("event.folderlinkshare.free", "ns_type=hidden");

                // The click action opens the share link with its default handler and then tracks
                // the jump. Any exception from starting the process is logged inside the action,
                // and the jump is then not tracked.
                this.balloonViewModel.ShowBalloonTipWithClickAction(
                    () =>
                    {
                        try
                        {
                            Process.Start(result.ShareUri);
                            this.trackingService.TrackEvent("event.jumptofoldershare", "ns_type=hidden");
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e);
                        }
                    },
                    appName, balloonText,
                    BalloonIcon.Info,
                    null);
                return;
            }

            // Reached only when WasSuccessful is false. The error balloon gets no click action.
            Logger.Error("Folder sharing: Exception occurred:", result.Exception);

            this.trackingService.TrackError("foldersharingfailure");
            this.balloonViewModel.ShowBalloonTip(appName, balloonText, BalloonIcon.Error, null);
        }

        private string GetFolderShareActionBalloonText(FolderShareActionResult result)
        {
            string key = result.WasSuccessful ? "BalloonShareSuccessful" : "BalloonShareNotSuccessful";
            string balloonTextFormat = this.branding.GetBrandingValue<string>(key);

            // Cut down balloonText to less than 256 characters
            int truncateLength = string.Format(balloonTextFormat, string.Empty).Length;

            string fileName = result.ShareName;
            // Example: the format "Shared {0}" gives 7 with an empty argument, so the limit is
            // 248. A 300-character name becomes its first 247 characters plus an ellipsis, and the
            // text totals 255 characters.
            int maxFilenameLength = 255 - truncateLength; // (Balloon tip limit)
            if (maxFilenameLength < 0)
            {
                // If the fixed text alone exceeds 255, the name still gets up to 32 characters, so
                // the result is then longer than the limit.
                maxFilenameLength = 32;
            }

            if (fileName.Length > maxFilenameLength)
            {
                // Keeps one character less than the limit and appends a single ellipsis character,
                // so the shortened name is exactly maxFilenameLength long.
                fileName = fileName.Substring(0, maxFilenameLength - 1);
                fileName += "…";
            }

            return string.Format(balloonTextFormat, fileName);
        }
        #endregion // Event Handlers
    }
}
