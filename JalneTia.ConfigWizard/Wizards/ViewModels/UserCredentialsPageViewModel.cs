/*
 * Login page of the user wizard. User name and password are written straight into the shared
 * IUserWizardData, so later pages and the close handler see them. Accept locks the inputs and
 * checks the credentials on a BackgroundWorker by requesting quota information; on HTTP 200 it
 * also stores the hashed account id. The completion handler turns the status code into an error
 * box or a move to the next page. When the wizard closes with a true result, or after it was
 * irrevocably accepted, the credentials are written to the user configuration. A changed user also
 * has its quota reset and its sync environment prepared.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommunicationDefinitions.Interfaces;
using GalaSoft.MvvmLight.Command;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.Dialogs.ViewModels;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;
using JalneTia.PcSync.Logic.Sync.Common;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class UserCredentialsPageViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDialogService dialogService;
        private readonly ITrackingService trackingService;
        private readonly IUserWizardData userWizardData;
        private readonly ICredentialsValidator credentialsValidator;
        private readonly IHashedAccountIdProvider hashedAccountIdProvider;

        /// <summary>
        /// False while a credentials check is running; Accept and the input fields depend on it.
        /// </summary>
        private bool isEditingEnabled;
        private Visibility loadingImageVisibility;
        private Visibility errorBoxVisibility;
        private string errorMessageText;
        private string infoMessageText;
        /// <summary>
        /// Non-null only while a check is running; CleanupBackgroundWorker sets it back to null.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        #endregion

        #region Constructor

        public UserCredentialsPageViewModel(IWizardController wizardController, IUserWizardData userWizardData, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IDialogService dialogService, ICredentialsValidator credentialsValidator, IHashedAccountIdProvider hashedAccountIdProvider, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("...");

            if (userWizardData == null)
            {
                throw new ArgumentNullException("userWizardData");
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

            this.dialogService = dialogService;
            this.userWizardData = userWizardData;
            this.credentialsValidator = credentialsValidator;
            this.hashedAccountIdProvider = hashedAccountIdProvider;
            this.trackingService = trackingService;

            this.CancelCommandContent = this.Branding.GetBrandingValue<string>("ConfigCancelCommandContent");
            this.CancelCommandVisibility = Visibility.Visible;
            this.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigNextCommandContent");
            this.AcceptCommandVisibility = Visibility.Visible;

            this.NewUserRegistrationCommand = new RelayCommand(this.OnNewUserRegistrationCommandExecuted);
            this.PasswordForgottenCommand = new RelayCommand(this.OnPasswordForgottenCommandExecuted);

            // Initial state: inputs editable, no spinner and no error box.
            this.IsEditingEnabled = true;
            this.LoadingImageVisibility = Visibility.Collapsed;
            this.ErrorBoxVisibility = Visibility.Collapsed;
        }

        #endregion

        #region Public Properties

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserCredentialsHeadlineText"); }
        }

        public string UserNameLabelContent
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigAccountNameField"); }
        }

        public bool IsEditingEnabled
        {
            get { return this.isEditingEnabled; }
            private set { this.Set(() => this.IsEditingEnabled, ref this.isEditingEnabled, value); }
        }

        public bool IsUserNameFocused
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Backed by the shared wizard data rather than a field, so a value entered here is what
        /// OnWizardClosed later saves.
        /// </summary>
        public string UserName
        {
            get { return this.userWizardData.UserName; }

            set
            {
                this.userWizardData.UserName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        public string PasswordLabelContent
        {
            get { return this.Branding.GetBrandingValue<string>("PasswordField"); }
        }

        /// <summary>
        /// Same pattern as UserName: the value lives in the shared wizard data, which
        /// OnWizardClosed copies to the user configuration.
        /// </summary>
        public string Password
        {
            get { return this.userWizardData.Password; }

            set
            {
                this.userWizardData.Password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        public ICommand NewUserRegistrationCommand
        {
            get;
            private set;
        }

        public string NewUserRegistrationCommandContent
        {
            get { return this.Branding.GetBrandingValue<string>("NewUserRegistration"); }
        }

        public ICommand PasswordForgottenCommand
        {
            get;
            private set;
        }

        public string PasswordForgottenCommandContent
        {
            get { return this.Branding.GetBrandingValue<string>("PasswordForgotten"); }
        }

        public ImageSource LoadingImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("loading"); }
        }

        public Visibility LoadingImageVisibility
        {
            get { return this.loadingImageVisibility; }
            private set { this.Set(() => this.LoadingImageVisibility, ref this.loadingImageVisibility, value); }
        }

        public Visibility ErrorBoxVisibility
        {
            get { return this.errorBoxVisibility; }
            private set { this.Set(() => this.ErrorBoxVisibility, ref this.errorBoxVisibility, value); }
        }

        public string ErrorMessageText
        {
            get { return this.errorMessageText; }
            private set { this.Set(() => this.ErrorMessageText, ref this.errorMessageText, value); }
        }

        public string InfoMessageText
        {
            get { return this.infoMessageText; }
            private set { this.Set(() => this.InfoMessageText, ref this.infoMessageText, value); }
        }

        public ImageSource MessageImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("config_error"); }
        }

        #endregion

        #region Public Methods

        public override bool ConfirmToClose()
        {
            return this.dialogService.ShowPopupDialog(new ConfirmToQuitViewModel(this.Branding.GetBrandingValue<string>("ConfigUserWizardConfirmToQuitText"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardContinueCommandContent"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardQuitCommandContent"), this.Branding));
        }

        public override void OnPageActivated()
        {
            // The hashed id sent here is whatever the wizard data holds at activation, which may
            // still be the value loaded from configuration.
            this.trackingService.TrackEventForUser("pi.setup.login.index", null, this.UserName, this.userWizardData.HashedUasAccountId);
        }

        public override void OnPageDeactivated()
        {
            // Detaches the handlers when the user leaves the page, so a check that is still
            // running cannot show errors or navigate afterwards. The network call itself is not
            // cancelled and keeps running.
            this.CleanupBackgroundWorker();
        }

        public override void OnWizardClosed(bool result)
        {
            // Nothing is saved when the wizard is closed with a false result and was not
            // irrevocably accepted. A true result, or the accepted flag alone, lets the save go
            // ahead.
            if (!result && !this.userWizardData.IsWizardIrrevocablyAccepted)
            {
                return;
            }

            this.UserConfiguration.UserName = this.userWizardData.UserName;
            this.UserConfiguration.Password = this.userWizardData.Password;
            this.UserConfiguration.HashedUasAccountId = this.userWizardData.HashedUasAccountId;

            // Credentials and hashed id are saved for every accepted close; the steps below run
            // only when the account differs from the stored one.
            if (!this.userWizardData.HasUserChanged)
            {
                return;
            }

            // The stored quota belongs to the previous account, so it is reset to 0.
            this.UserConfiguration.LastQuota = 0;

            var userSyncEnvironment = new UserSyncEnvironment(this.userWizardData.UserName, this.userWizardData.SyncFolderPath, this.userWizardData.UserDataFolderPath);
            // Prepares the sync and user data folders for the new user; ClearOldSyncDirContents
            // decides whether old sync folder contents are removed.
            userSyncEnvironment.SetupForNewOrChangedUser(this.userWizardData.ClearOldSyncDirContents);
        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteCommandCancel()
        {
            return true;
        }

        protected override void OnCommandCancelExecuted()
        {
            // Cancel closes the wizard with a false result, which OnWizardClosed treats as "do not
            // save" unless the wizard was irrevocably accepted.
            this.WizardController.StartToCloseWizard(false, false);
        }

        protected override bool CanExecuteCommandAccept()
        {
            // For example, with name "a" and an empty password this returns false; it also returns
            // false while a check runs, because IsEditingEnabled is then false.
            return this.IsEditingEnabled && !string.IsNullOrEmpty(this.userWizardData.UserName) && !string.IsNullOrEmpty(this.userWizardData.Password);
        }

        protected override void OnCommandAcceptExecuted()
        {
            // Hides the error from any previous attempt before the new check starts.
            this.ErrorBoxVisibility = Visibility.Collapsed;
            this.StartBackgroundWorker();
        }

        #endregion

        #region Private Methods

        private void OnNewUserRegistrationCommandExecuted()
        {
            this.trackingService.TrackEventForUser("event.setup.registration.button.index", "ns_type=hidden", this.UserName, this.userWizardData.HashedUasAccountId);
            // Process.Start on the branding URL hands it to the shell, which opens it with the
            // default handler.
            Process.Start(this.Branding.GetBrandingValue<string>("NewUserRegistrationUrl"));
        }

        private void OnPasswordForgottenCommandExecuted()
        {
            this.trackingService.TrackEventForUser("event.setup.password.button.index", "ns_type=hidden", this.UserName, this.userWizardData.HashedUasAccountId);
            Process.Start(this.Branding.GetBrandingValue<string>("PasswordForgottenUrl"));
        }

        private void StartBackgroundWorker()
        {
            // IsEditingEnabled must be false before RaiseCanExecuteChanged, so that re-evaluating
            // CanExecuteCommandAccept disables Accept and a second click cannot start another
            // check.
            this.IsEditingEnabled = false;
            this.LoadingImageVisibility = Visibility.Visible;
            this.AcceptCommand.RaiseCanExecuteChanged();

            // No progress and no cancellation: the page only shows a spinner until the result
            // arrives.
            this.backgroundWorker = new BackgroundWorker {WorkerReportsProgress = false, WorkerSupportsCancellation = false};
            this.backgroundWorker.DoWork += this.BackgroundWorkerDoWork;
            this.backgroundWorker.RunWorkerCompleted += this.BackgroundWorkerRunWorkerCompleted;
            this.backgroundWorker.RunWorkerAsync();
        }

        private void CleanupBackgroundWorker()
        {
            // The null check makes cleanup safe to call twice; it runs both from the completed
            // handler and on page deactivation.
            if (this.backgroundWorker != null)
            {
                this.backgroundWorker.DoWork -= this.BackgroundWorkerDoWork;
                this.backgroundWorker.RunWorkerCompleted -= this.BackgroundWorkerRunWorkerCompleted;
                // Clearing the reference means a later OnPageDeactivated does nothing.
                this.backgroundWorker = null;

                this.LoadingImageVisibility = Visibility.Collapsed;
                this.IsEditingEnabled = true;
                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Debug("+++");

            // Runs on the worker thread, so the network request does not block the UI.
            var credentialTestResult = this.credentialsValidator.GetQuotaInformation(this.userWizardData.UserName, this.userWizardData.Password);

            // The hashed id is fetched only after a successful check; on any other status the
            // previous value stays.
            if (credentialTestResult.StatusCode == HttpStatusCode.OK)
            {
                this.userWizardData.HashedUasAccountId = this.hashedAccountIdProvider.GetHashedAccountId(this.userWizardData.UserName, this.userWizardData.Password);
            }

            // Passes the result to the completed handler through e.Result.
            e.Result = credentialTestResult;
            Logger.Debug("---");
        }

        private void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.Debug("+++");

            // Cleans up first, so editing is enabled again and the spinner is hidden in every
            // branch below, including the error cases.
            this.CleanupBackgroundWorker();

            var credentialTestResult = (IQuotaInformation)e.Result;
            // Used space is stored whatever the status, even when the check failed.
            this.userWizardData.UsedSpace = credentialTestResult.UsedSpace;
            switch (credentialTestResult.StatusCode)
            {
                // A status code of 0 is handled as the no-connection case, matching the branding
                // texts it shows.
                case 0:
                    this.ErrorMessageText = this.Branding.GetBrandingValue<string>("ConfigUserCredentialsNoConnectionErrorMessageText");
                    this.InfoMessageText = this.Branding.GetBrandingValue<string>("ConfigUserCredentialsNoConnectionInfoMessageText");
                    this.ErrorBoxVisibility = Visibility.Visible;
                    break;

                case HttpStatusCode.Unauthorized:
                    this.ErrorMessageText = this.Branding.GetBrandingValue<string>("ConfigUserCredentialsUnauthorizedErrorMessageText");
                    this.InfoMessageText = this.Branding.GetBrandingValue<string>("ConfigUserCredentialsUnauthorizedInfoMessageText");
                    this.ErrorBoxVisibility = Visibility.Visible;
                    break;

                case HttpStatusCode.OK:
                    this.ErrorMessageText = string.Empty;
                    this.InfoMessageText = string.Empty;
                    this.ErrorBoxVisibility = Visibility.Collapsed;
                    // Only a successful check moves on, by offset 1, to the page registered after
                    // this one, the selective sync page.
                    this.WizardController.ActivateRegularPageByOffset(1);
                    break;

                default:
                    // The status code is formatted into the branding template. For example, an
                    // HTTP 500 gives HttpStatusCode.InternalServerError, which string.Format
                    // writes as its enum name "InternalServerError".
                    this.ErrorMessageText = string.Format(CultureInfo.InvariantCulture, this.Branding.GetBrandingValue<string>("ConfigUserCredentialsServerProblemErrorMessageText"), credentialTestResult.StatusCode);
                    this.InfoMessageText = this.Branding.GetBrandingValue<string>("ConfigUserCredentialsServerProblemInfoMessageText");
                    this.ErrorBoxVisibility = Visibility.Visible;
                    break;
            }

            Logger.Debug("---");
        }

        #endregion
    }
}
