/*
 * Sets up the install wizard window. It takes the icon, title and top logo from branding,
 * registers the welcome page and then the progress page with the controller, and activates the
 * first.
 */
using System.Windows.Media;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class InstallWizardViewModel : WizardViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        public InstallWizardViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IInstall install,
            IDialogService dialogService, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("+++");

            this.WizardIcon = this.Branding.GetBrandingValue<ImageSource>("SmartDriveSync");
            this.WizardTitle = this.Branding.GetBrandingValue<string>("ConfigWizardTitle");
            this.TopLogo = this.Branding.GetBrandingValue<ImageSource>("TopLogo");

            // The order of registration matters: the welcome page moves on by offset 1, which
            // reaches the progress page only because it is added second.
            this.WizardController.AddRegularPage(new InstallWelcomePageViewModel(this.WizardController, this.Branding, programConfiguration, userConfiguration, dialogService, trackingService));
            this.WizardController.AddRegularPage(new InstallProgressPageViewModel(this.WizardController, this.Branding, programConfiguration, userConfiguration, install, trackingService));

            // Called after both pages exist, so the wizard opens on the welcome page.
            this.WizardController.ActivateRegularPageByOffset(0);
            Logger.Debug("---");
        }

        #endregion
    }
}
