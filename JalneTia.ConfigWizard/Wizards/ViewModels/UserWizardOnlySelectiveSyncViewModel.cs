/*
 * All the work happens in the constructor. It sets the window's icon, title and logo from
 * branding, builds fresh wizard data from the stored user and program configuration, adds one
 * selective sync page, and activates it.
 */
using System.Windows.Media;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    /// <summary>
    /// The user wizard with the selective sync page alone, for the stored account: the page
    /// always analyses, closes without confirmation and saves the exclusions on accept.
    /// </summary>
    public class UserWizardOnlySelectiveSyncViewModel : WizardViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        public UserWizardOnlySelectiveSyncViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IDialogService dialogService, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("+++");

            this.WizardIcon = this.Branding.GetBrandingValue<ImageSource>("SmartDriveSync");
            this.WizardTitle = this.Branding.GetBrandingValue<string>("ApplicationName");
            this.TopLogo = this.Branding.GetBrandingValue<ImageSource>("TopLogo");

            // The data starts from the stored credentials, folders and account id, so the page
            // works on the account already configured and not on one entered in a wizard.
            var userWizardData = new UserWizardData(this.UserConfiguration.UserName, this.UserConfiguration.Password, this.Branding.GetBrandingValue<string>("AccountNameSuffix"), this.ProgramConfiguration.SyncFolderPath, this.ProgramConfiguration.UserDataFolderPath, this.UserConfiguration.HashedUasAccountId);

            this.WizardController.AddRegularPage(new UserSelectiveSyncPageViewModel(this.WizardController, userWizardData, true, this.Branding, this.ProgramConfiguration, this.UserConfiguration, dialogService, trackingService));

            // Offset zero shows the page just added, the only page this wizard adds.
            this.WizardController.ActivateRegularPageByOffset(0);
            Logger.Debug("---");
        }

        #endregion
    }
}
