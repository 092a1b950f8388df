/*
 * On activation the page either moves the wizard on by itself or records that it was shown. The
 * user's choice goes straight into the wizard data that the pages share, so nothing is saved when
 * the page is left. Next moves one page forward, Cancel starts closing the wizard, and closing the
 * window asks for confirmation in a popup dialog. All visible texts are read from branding keys.
 */
using System;
using System.Windows;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.Dialogs.ViewModels;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;
using JalneTia.PcSync.Logic.Sync.Common;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    /// <summary>
    /// Asks a new or changed user whether the files already in the sync folder are merged into
    /// the account or cleared; the credentials page applies the choice when the wizard closes.
    /// </summary>
    public class UserMergeSyncDataPageViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDialogService dialogService;
        private readonly ITrackingService trackingService;
        /// <summary>
        /// Shared wizard state: the page reads the user and folders from it and writes the merge
        /// choice into it, where later pages find it.
        /// </summary>
        private readonly IUserWizardData userWizardData;

        #endregion

        #region Constructor

        /// <summary>
        /// The base checks its four arguments before this constructor checks its own three. Only
        /// Cancel and Next are made visible; Skip stays collapsed, as the base left it.
        /// </summary>
        public UserMergeSyncDataPageViewModel(IWizardController wizardController, IUserWizardData userWizardData, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, IDialogService dialogService, ITrackingService trackingService)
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

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.userWizardData = userWizardData;
            this.dialogService = dialogService;
            this.trackingService = trackingService;

            this.CancelCommandContent = this.Branding.GetBrandingValue<string>("ConfigCancelCommandContent");
            this.CancelCommandVisibility = Visibility.Visible;
            this.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigNextCommandContent");
            this.AcceptCommandVisibility = Visibility.Visible;
        }

        #endregion

        #region Public Properties

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserMergeSyncDataHeadlineText"); }
        }

        public string IntroText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserMergeSyncDataIntroText"); }
        }

        public string MergeText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserMergeSyncDataMergeText"); }
        }

        public string ClearText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserMergeSyncDataClearText"); }
        }

        /// <summary>
        /// False, the default, keeps the files and merges them into the account.
        /// </summary>
        public bool ClearOldSyncDirContents
        {
            // Reads through to the wizard data; the page keeps no copy of the choice.
            get { return this.userWizardData.ClearOldSyncDirContents; }

            set
            {
                this.userWizardData.ClearOldSyncDirContents = value;
                // Raised on every set, even when the value does not change, so the bound radio
                // buttons stay in step.
                this.RaisePropertyChanged(() => this.ClearOldSyncDirContents);
            }
        }

        #endregion

        #region Public Methods

        public override bool ConfirmToClose()
        {
            // The confirm dialog's answer decides whether closing goes ahead, instead of the
            // base's plain false.
            return this.dialogService.ShowPopupDialog(new ConfirmToQuitViewModel(this.Branding.GetBrandingValue<string>("ConfigUserWizardConfirmToQuitText"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardContinueCommandContent"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardQuitCommandContent"), this.Branding));
        }

        /// <summary>
        /// Only a new or changed user has old files to merge, and only if the sync folder holds
        /// any; otherwise the page skips itself.
        /// </summary>
        public override void OnPageActivated()
        {
            // The checks short-circuit. If the user has not changed, the folder is never inspected
            // and the page skips itself. If the user has changed, it skips itself only when the
            // sync folder does not exist or holds nothing.
            if (!this.userWizardData.HasUserChanged ||
                !new UserSyncEnvironment(this.userWizardData.UserName, this.userWizardData.SyncFolderPath, this.userWizardData.UserDataFolderPath).SyncDirExistsAndMayHaveContents())
            {
                // Moves one page forward. The return keeps a skipped page from being tracked as
                // shown.
                this.WizardController.ActivateRegularPageByOffset(1);
                return;
            }

            // Recorded only when the page is actually shown to the user.
            this.trackingService.TrackEventForUser("pi.setup.mergesyncdata.index", null, this.userWizardData.UserName, this.userWizardData.HashedUasAccountId);
        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteCommandCancel()
        {
            // Cancel is always enabled on this page.
            return true;
        }

        protected override void OnCommandCancelExecuted()
        {
            this.WizardController.StartToCloseWizard(false, false);
        }

        protected override bool CanExecuteCommandAccept()
        {
            // Next is always enabled, because either choice is valid, including the default false.
            return true;
        }

        protected override void OnCommandAcceptExecuted()
        {
            // No saving here, since the setter has already put the choice into the wizard data.
            this.WizardController.ActivateRegularPageByOffset(1);
        }

        #endregion
    }
}
