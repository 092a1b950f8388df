/*
 * Builds the user setup wizard. It checks its dependencies and sets the window icon, title and
 * logo from branding. It then creates one IUserWizardData from the current configuration and
 * registers five pages in order: credentials, selective sync, merge sync data, settings complete
 * and finished. Every page receives the same wizard data object, so values entered on one page are
 * seen by the others and by the close handlers. Finally it activates the first page.
 */
using System;
using System.Windows.Media;
using CommunicationDefinitions.Interfaces;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class UserWizardViewModel : WizardViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These dependencies are stored only to be passed on to the pages built in the
        /// constructor.
        /// </summary>
        private readonly IDialogService dialogService;
        private readonly ICredentialsValidator credentialsValidator;
        private readonly IHashedAccountIdProvider hashedAccountIdProvider;
        private readonly ITrackingService trackingService;

        #endregion

        #region Constructor

        public UserWizardViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IDialogService dialogService, ICredentialsValidator credentialsValidator, IHashedAccountIdProvider hashedAccountIdProvider, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("+++");

            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (credentialsValidator == null)
            {
                throw new ArgumentNullException("credentialsValidator");
            }

            if (hashedAccountIdProvider == null)
            {
                throw new ArgumentNullException("hashedAccountIdProvider");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.dialogService = dialogService;
            this.credentialsValidator = credentialsValidator;
            this.hashedAccountIdProvider = hashedAccountIdProvider;
            this.trackingService = trackingService;

            this.WizardIcon = this.Branding.GetBrandingValue<ImageSource>("SmartDriveSync");
            this.WizardTitle = this.Branding.GetBrandingValue<string>("ApplicationName");
            this.TopLogo = this.Branding.GetBrandingValue<ImageSource>("TopLogo");

            // A single instance is shared by all five pages; creating one per page would cut the
            // link between the login data and later steps.
            var userWizardData = this.CreateUserWizardData();

            // Registration order sets the navigation: the credentials page moves on by offset 1 to
            // the selective sync page added next.
            this.WizardController.AddRegularPage(new UserCredentialsPageViewModel(this.WizardController, userWizardData, this.Branding, this.ProgramConfiguration, this.UserConfiguration, this.dialogService, this.credentialsValidator, this.hashedAccountIdProvider, this.trackingService));

            this.WizardController.AddRegularPage(new UserSelectiveSyncPageViewModel(this.WizardController, userWizardData, false, this.Branding, this.ProgramConfiguration, this.UserConfiguration, this.dialogService, this.trackingService));
            this.WizardController.AddRegularPage(new UserMergeSyncDataPageViewModel(this.WizardController, userWizardData, this.Branding, this.ProgramConfiguration, this.UserConfiguration, this.dialogService, this.trackingService));

            this.WizardController.AddRegularPage(new UserSettingsCompleteViewModel(this.WizardController, userWizardData, this.Branding, this.ProgramConfiguration, this.UserConfiguration));
            // Added last, so it is reached after the settings-complete page.
            this.WizardController.AddRegularPage(new UserFinishedPageViewModel(this.WizardController, userWizardData, this.Branding, this.ProgramConfiguration, this.UserConfiguration, this.trackingService));

            // Called after all pages are added, so the wizard opens on the credentials page.
            this.WizardController.ActivateRegularPageByOffset(0);
            Logger.Debug("---");
        }

        #endregion

        /// <summary>
        /// Seeds the wizard data with the stored user name, password and hashed id, the
        /// AccountNameSuffix from branding, and the sync and user data folder paths from program
        /// configuration.
        /// </summary>
        private IUserWizardData CreateUserWizardData()
        {
            return new UserWizardData(this.UserConfiguration.UserName, this.UserConfiguration.Password, this.Branding.GetBrandingValue<string>("AccountNameSuffix"), this.ProgramConfiguration.SyncFolderPath, this.ProgramConfiguration.UserDataFolderPath, this.UserConfiguration.HashedUasAccountId);
        }
    }
}
