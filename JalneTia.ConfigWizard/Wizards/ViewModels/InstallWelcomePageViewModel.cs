/*
 * First page of the install wizard. It shows branding texts and images, a link that opens the
 * license in a popup, and a license checkbox. Accept stays disabled until the checkbox is set,
 * then moves on to the next regular page. Closing from this page asks the user through a
 * quit-confirmation popup. Page views and license clicks are sent to the tracking service.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.Dialogs.ViewModels;
using JalneTia.ConfigWizard.WizardCore.ViewModels;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class InstallWelcomePageViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDialogService dialogService;
        private readonly ITrackingService trackingService;
        #endregion

        #region Constructor

        public InstallWelcomePageViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IDialogService dialogService, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("...");

            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.dialogService = dialogService;
            this.trackingService = trackingService;

            // The Accept caption and visibility are set once, here, rather than read per access
            // like the texts below.
            this.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigAcceptToInstallCommandContent");
            this.AcceptCommandVisibility = Visibility.Visible;

            // Bound by the view to the license link; it opens the license popup.
            this.ShowEulaCommand = new RelayCommand(this.OnShowEulaCommandExecuted);
        }

        #endregion

        #region Public Properties

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigWelcomeHeadlineText"); }
        }

        public ImageSource WelcomeImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("config_welcome"); }
        }

        public string WelcomeText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigWelcomeText"); }
        }

        public string LicenseContractText1
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigLicenseContractText1"); }
        }

        public ICommand ShowEulaCommand
        {
            get;
            private set;
        }

        public string ShowEulaCommandContent
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigShowEulaCommandContent"); }
        }

        public string LicenseContractText2
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigLicenseContractText2"); }
        }

        /// <summary>
        /// A plain auto-property with no change notification. CanExecuteCommandAccept reads it to
        /// decide whether Accept is enabled.
        /// </summary>
        public bool IsLicenseContractAccepted
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        public override bool ConfirmToClose()
        {
            // The popup's boolean result decides whether closing goes ahead. The prompt, continue
            // and quit captions are all branding strings specific to the install wizard.
            return this.dialogService.ShowPopupDialog(new ConfirmToQuitViewModel(this.Branding.GetBrandingValue<string>("ConfigInstallWizardConfirmToQuitText"),
                this.Branding.GetBrandingValue<string>("ConfigInstallWizardContinueCommandContent"),
                this.Branding.GetBrandingValue<string>("ConfigInstallWizardQuitCommandContent"), this.Branding));
        }

        public override void OnPageActivated()
        {
            // The second argument of TrackEvent is null here, unlike the click events, which pass
            // "ns_type=hidden".
            this.trackingService.TrackEvent("pi.setup.welcome.index", null);
        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteCommandAccept()
        {
            // Unchecked license means Accept cannot run.
            return this.IsLicenseContractAccepted;
        }

        protected override void OnCommandAcceptExecuted()
        {
            // Offset 1 is the page added after this one in InstallWizardViewModel, the progress
            // page, whose activation starts the install.
            this.WizardController.ActivateRegularPageByOffset(1);
        }

        #endregion

        #region Private Methods

        private void OnShowEulaCommandExecuted()
        {
            this.trackingService.TrackEvent("event.setup.eula.button.index", "ns_type=hidden");
            // The popup result is ignored; the license is shown for reading only.
            this.dialogService.ShowPopupDialog(new ShowEulaViewModel(this.Branding));
        }

        #endregion
    }
}
