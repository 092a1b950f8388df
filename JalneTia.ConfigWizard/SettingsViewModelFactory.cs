/*
 * Builds the two settings wizard view models from one set of services that is injected once and
 * shared by every view model it creates. Each call makes a fresh WizardController, so two wizards
 * never share a page list, a page index or a current page. The constructor rejects a null for any
 * of its seven dependencies. The selective-sync wizard gets only a subset of the services, without
 * the credentials validator and the hashed account id provider.
 */
namespace JalneTia.ConfigWizard
{
    using System;

    using CommunicationDefinitions.Interfaces;

    using SharedCode.Interfaces;

    using JalneTia.ConfigWizard.Wizards.ViewModels;
    using JalneTia.ConfigWizard.WizardCore.ViewModels;

    /// <summary>
    /// Summary description for SettingsViewModelFactory
    /// </summary>
    public class SettingsViewModelFactory : ISettingsViewModelFactory
    {
        /// <summary>
        /// These references are handed unchanged to each view model built here and, being readonly,
        /// are never replaced after construction.
        /// </summary>
        private readonly IBranding branding;
        private readonly IUserConfiguration userConfiguration;
        private readonly IProgramConfiguration programConfiguration;
        private readonly IDialogService dialogService;
        private readonly ICredentialsValidator credentialsValidator;
        private readonly IHashedAccountIdProvider hashedAccountIdProvider;
        private readonly ITrackingService trackingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModelFactory"/> class.
        /// </summary>
        /// <param name="branding">
        /// The branding.
        /// </param>
        /// <param name="userConfiguration">
        /// The user Configuration.
        /// </param>
        /// <param name="programConfiguration">
        /// The program Configuration.
        /// </param>
        /// <param name="dialogService">
        /// The dialog Service.
        /// </param>
        public SettingsViewModelFactory(
            IBranding branding,
            IUserConfiguration userConfiguration,
            IProgramConfiguration programConfiguration,
            IDialogService dialogService,
            ICredentialsValidator credentialsValidator,
            IHashedAccountIdProvider hashedAccountIdProvider,
            ITrackingService trackingService)
        {
            // The checks run in parameter order, so the exception names the first null argument,
            // and no field is assigned unless all seven are non-null.
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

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

            this.branding = branding;
            this.userConfiguration = userConfiguration;
            this.programConfiguration = programConfiguration;
            this.dialogService = dialogService;
            this.credentialsValidator = credentialsValidator;
            this.hashedAccountIdProvider = hashedAccountIdProvider;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// The get user wizard view model.
        /// </summary>
        /// <returns>
        /// UserWizardViewModel
        /// </returns>
        public UserWizardViewModel GetUserWizardViewModel()
        {
            // A new controller per call is needed because WizardController keeps its own page list
            // and navigation state, which would mix if two wizards shared it.
            var wizardController = new WizardController();

            // The controller is passed first. All seven injected services go to this wizard.
            return new UserWizardViewModel(
                wizardController,
                this.branding,
                this.programConfiguration,
                this.userConfiguration,
                this.dialogService,
                this.credentialsValidator,
                this.hashedAccountIdProvider,
                this.trackingService);
        }

        /// <summary>
        /// The get user wizard only selective sync view model.
        /// </summary>
        /// <returns>
        /// UserWizardOnlySelectiveSyncViewModel
        /// </returns>
        public UserWizardOnlySelectiveSyncViewModel GetUserWizardOnlySelectiveSyncViewModel()
        {
            // This is again a separate controller, for the same reason as in
            // GetUserWizardViewModel.
            var wizardController = new WizardController();

            // Only five of the dependencies are passed here, with no credentials validator and no
            // hashed account id provider.
            return new UserWizardOnlySelectiveSyncViewModel(
                wizardController,
                this.branding,
                this.programConfiguration,
                this.userConfiguration,
                this.dialogService,
                this.trackingService);
        }
    }
}
