namespace JalneTia.ConfigWizard
{
    using System;

    using SharedCode.Interfaces;

    using JalneTia.ConfigWizard.Dialogs.ViewModels;
    using JalneTia.ConfigWizard.Wizards.ViewModels;
    using JalneTia.ConfigWizard.WizardCore.ViewModels;

    /// <summary>
    /// Summary description for SetupViewModelFactory
    /// </summary>
    public class SetupViewModelFactory : ISetupViewModelFactory
    {
        /// <summary>
        /// Unlike the settings factory, this one receives a single wizard controller from outside.
        /// </summary>
        private readonly IInstall systemInstallation;
        private readonly IDialogService dialogService;
        private readonly IProgramConfiguration programConfiguration;
        private readonly IBranding branding;
        private readonly IUserConfiguration userConfiguration;
        /// <summary>
        /// Shared by every install wizard view model created here, so two of them would share pages
        /// and current page.
        /// </summary>
        private readonly IWizardController wizardController;
        private readonly ITrackingService trackingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupViewModelFactory"/> class.
        /// </summary>
        /// <param name="systemInstallation">
        /// The system Installation.
        /// </param>
        /// <param name="dialogService">
        /// The dialog Service.
        /// </param>
        /// <param name="programConfiguration">
        /// The program Configuration.
        /// </param>
        /// <param name="branding">
        /// The branding.
        /// </param>
        /// <param name="userConfiguration">
        /// The user Configuration.
        /// </param>
        /// <param name="wizardController">
        /// The wizard Controller.
        /// </param>
        public SetupViewModelFactory(
            IInstall systemInstallation,
            IDialogService dialogService,
            IProgramConfiguration programConfiguration,
            IBranding branding,
            IUserConfiguration userConfiguration,
            IWizardController wizardController,
            ITrackingService trackingService)
        {
            // Every dependency is required, even those that only the install wizard uses.
            if (systemInstallation == null)
            {
                throw new ArgumentNullException("systemInstallation");
            }

            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (wizardController == null)
            {
                throw new ArgumentNullException("wizardController");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.systemInstallation = systemInstallation;
            this.dialogService = dialogService;
            this.programConfiguration = programConfiguration;
            this.branding = branding;
            this.userConfiguration = userConfiguration;
            this.wizardController = wizardController;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// The get newer version installed view model.
        /// </summary>
        /// <returns>
        /// NewerVersionInstalledViewModel
        /// </returns>
        public NewerVersionInstalledViewModel GetNewerVersionInstalledViewModel()
        {
            // The simple prompt view models need only the branding.
            return new NewerVersionInstalledViewModel(this.branding);
        }

        /// <summary>
        /// The get quit setup due to running app view model.
        /// </summary>
        /// <returns>
        /// QuitSetupDueToRunningAppViewModel
        /// </returns>
        public QuitSetupDueToRunningAppViewModel GetQuitSetupDueToRunningAppViewModel()
        {
            return new QuitSetupDueToRunningAppViewModel(this.branding);
        }

        /// <summary>
        /// The get what's new view model.
        /// </summary>
        /// <returns>
        /// WhatsNewViewModel
        /// </returns>
        public WhatsNewViewModel GetWhatsNewViewModel()
        {
            return new WhatsNewViewModel(this.branding);
        }

        /// <summary>
        /// The get install wizard view model.
        /// </summary>
        /// <returns>
        /// InstallWizardViewModel
        /// </returns>
        public InstallWizardViewModel GetInstallWizardViewModel()
        {
            // Each call returns a new view model, yet all of them rebind the same shared
            // controller's callbacks.
            return new InstallWizardViewModel(
                this.wizardController,
                this.branding,
                this.programConfiguration,
                this.userConfiguration,
                this.systemInstallation,
                this.dialogService,
                this.trackingService);
        }

        /// <summary>
        /// The BeforeUacViewModel.
        /// </summary>
        /// <returns>BeforeUacViewModel</returns>
        public BeforeUacViewModel GetBeforeUacViewModel()
        {
            return new BeforeUacViewModel(this.branding);
        }

        /// <summary>
        /// The UpdateInfoViewModel.
        /// </summary>
        /// <returns>UpdateInfoViewModel</returns>
        public UpdateInfoViewModel GetUpdateInfoViewModel()
        {
            return new UpdateInfoViewModel(this.branding);
        }
    }
}
