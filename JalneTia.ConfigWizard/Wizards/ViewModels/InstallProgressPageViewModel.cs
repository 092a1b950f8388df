/*
 * Runs the installation off the UI thread when the page is activated and shows its progress. The
 * installer reports percentages through the nested InstallationProgress adapter to the
 * BackgroundWorker. ProgressChanged copies each percentage into ProgressValue for the bound
 * progress bar. When the work ends, RunWorkerCompleted either closes the wizard as a success or,
 * if Install threw, builds a FinalErrorPageViewModel with branding texts and shows it as an extra
 * page. When the worker is started from the UI thread, both events are raised back on that thread,
 * so they can update bound properties.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class InstallProgressPageViewModel : PageViewModelBase
    {
        #region Fields
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IInstall installation;
        private readonly ITrackingService trackingService;

        /// <summary>
        /// A new worker is created on each activation of the page.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        private int progressValue;

        #endregion


        public InstallProgressPageViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IInstall installation, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("...");

            if (installation == null)
            {
                throw new ArgumentNullException("installation");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.installation = installation;
            this.trackingService = trackingService;
        }

        #region Public Properties

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigInstallationHeadline"); }
        }

        public string IntroText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigInstallationText"); }
        }

        public int ProgressValue
        {
            get { return this.progressValue; }
            // Uses the MVVM Light Set, which raises PropertyChanged only when the value actually
            // changes.
            private set { this.Set(() => this.ProgressValue, ref this.progressValue, value); }
        }

        #endregion

        #region Public Methods

        public override void OnPageActivated()
        {
            Logger.Debug("+++");
            this.trackingService.TrackEvent("pi.setup.progressbar.index", null);
            // Reset first, so a repeated activation starts from an empty bar.
            this.ProgressValue = 0;
            // WorkerReportsProgress must be true, or ReportProgress throws
            // InvalidOperationException. Cancellation is off, so a running install cannot be
            // stopped from here.
            this.backgroundWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = false };
            this.backgroundWorker.DoWork += this.BackgroundWorkerDoWork;
            this.backgroundWorker.RunWorkerCompleted += this.BackgroundWorkerRunWorkerCompleted;
            this.backgroundWorker.ProgressChanged += this.BackgroundWorkerProgressChanged;
            // Returns at once; Install runs on a thread-pool thread.
            this.backgroundWorker.RunWorkerAsync();
            Logger.Debug("---");
        }

        #endregion

        #region Private Methods

        // This event handler is where the time-consuming work is done.
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Debug("+++");
            // Runs on the worker thread. An exception thrown by Install is caught by
            // BackgroundWorker and arrives in the completed handler as e.Error.
            this.installation.Install(new InstallationProgress(this.backgroundWorker));
            Logger.Debug("---");
        }

        // This event handler deals with the results of the background operation.
        private void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.Debug("+++");
            // Any exception from Install counts as a failure; otherwise the wizard closes with a
            // true result.
            if (e.Error == null)
            {
                Logger.Debug("installation succeeded");
                this.WizardController.StartToCloseWizard(true, true);
            }
            else
            {
                Logger.Debug("installation failed");
                // The error page gets the same controller, branding and configurations, and all
                // its texts are set before it is activated.
                var viewModel = new FinalErrorPageViewModel(this.WizardController, this.Branding, this.ProgramConfiguration, this.UserConfiguration);
                viewModel.HeadlineText = this.Branding.GetBrandingValue<string>("ConfigInstallationHeadline");
                viewModel.MessageHeadlineText = this.Branding.GetBrandingValue<string>("ConfigInstallationErrorHead");
                viewModel.MessageBodyText = this.Branding.GetBrandingValue<string>("ConfigInstallationErrorText");
                viewModel.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigQuitCommandContent");
                // Shown as an extra page, outside the regular page sequence.
                this.WizardController.ActivateExtraPage(viewModel);
            }

            Logger.Debug("---");
        }

        // This event handler updates the progress bar.
        private void BackgroundWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "progress percentage: {0}", e.ProgressPercentage);
            // For example, a ReportProgress(40) from the installer sets the bar to 40.
            this.ProgressValue = e.ProgressPercentage;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Gives the installer only a ReportProgress method, so it never handles the
        /// BackgroundWorker directly.
        /// </summary>
        private class InstallationProgress : IInstallationProgress
        {
            #region Fields

            private readonly BackgroundWorker backgroundWorker;

            #endregion

            public InstallationProgress(BackgroundWorker backgroundWorker)
            {
                this.backgroundWorker = backgroundWorker;
            }

            #region Public Methods

            public void ReportProgress(int percentProgress)
            {
                // Forwards the value unchanged; the worker raises ProgressChanged with it.
                this.backgroundWorker.ReportProgress(percentProgress);
            }

            #endregion
        }

        #endregion
    }
}
