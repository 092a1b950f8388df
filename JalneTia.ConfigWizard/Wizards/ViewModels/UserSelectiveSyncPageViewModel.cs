/*
 * Drives a wizard page where the user chooses which folders to leave out of sync, based on a
 * background analysis of the user's data. On activation the page either skips itself (not
 * stand-alone and below the used-space limit) or builds a SelectiveSyncAnalysis, subscribes to its
 * state changes and starts it, showing the loading image and disabling Accept while the analysis
 * field is set. State events are moved onto the UI dispatcher. On Finished the summary tree is
 * wrapped in a root node and added to Nodes; on Failed the error message is shown, and both detach
 * the analysis first. Deactivating the page aborts any running analysis, and closing the wizard
 * with acceptance writes the first node's exclusions to disk.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using NLog;
using SharedCode.Interfaces;
using JalneTia.Communication.RestFs.Session;
using JalneTia.ConfigWizard.Dialogs.ViewModels;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;
using JalneTia.PcSync.CrossCutting.DependenciesConfiguration;
using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    /// <summary>
    /// In stand-alone mode the page never skips itself, closes without a quit confirmation, and its
    /// Accept command closes the wizard instead of moving to the next page.
    /// </summary>
    public class UserSelectiveSyncPageViewModel : PageViewModelBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly bool isStandAlone;
        private readonly IDialogService dialogService;
        private readonly ObservableCollection<ISyncFolderSelectionNode> nodes;
        private readonly ITrackingService trackingService;
        private readonly IUserWizardData userWizardData;
        /// <summary>
        /// Non-null only while an analysis is attached; CanExecuteCommandAccept reads it, so every
        /// assignment is followed by AcceptCommand.RaiseCanExecuteChanged.
        /// </summary>
        private ISelectiveSyncAnalysis selectiveSyncAnalysis;
        private Visibility nodeTreeVisibility;
        private Visibility loadingImageVisibility;
        private Visibility errorMessageVisibility;

        public UserSelectiveSyncPageViewModel(
            IWizardController wizardController,
            IUserWizardData userWizardData,
            bool isStandAlone,
            IBranding branding,
            IProgramConfiguration programConfiguration,
            IUserConfiguration userConfiguration,
            IDialogService dialogService,
            ITrackingService trackingService)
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
            this.dialogService = dialogService;
            this.userWizardData = userWizardData;
            this.trackingService = trackingService;
            this.isStandAlone = isStandAlone;
            // Only nodes[0] is ever read, by RootNodeText and OnWizardClosed; entries are added
            // only when an analysis finishes.
            this.nodes = new ObservableCollection<ISyncFolderSelectionNode>();
            this.CancelCommandContent = this.Branding.GetBrandingValue<string>("ConfigCancelCommandContent");
            this.CancelCommandVisibility = Visibility.Visible;
            this.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigNextCommandContent");
            this.AcceptCommandVisibility = Visibility.Visible;
            // The tree and the error text stay hidden until the analysis reports Finished or
            // Failed.
            this.NodeTreeVisibility = Visibility.Collapsed;
            this.ErrorMessageVisibility = Visibility.Collapsed;
            // Bound to the space key so the node passed as the command parameter has its check
            // state toggled.
            this.SpaceCommand = new RelayCommand<object>(OnCommandSpaceExecuted);
        }

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserSelectiveSyncHeadlineText"); }
        }

        public string IntroText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserSelectiveSyncIntroText"); }
        }

        public string WarningText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserSelectiveSyncWarningText"); }
        }

        public Visibility NodeTreeVisibility
        {
            get { return this.nodeTreeVisibility; }
            private set { Set(() => this.NodeTreeVisibility, ref this.nodeTreeVisibility, value); }
        }

        public ObservableCollection<ISyncFolderSelectionNode> Nodes
        {
            get { return this.nodes; }
        }

        /// <summary>
        /// Computed from nodes[0] with no backing field, so it raises no change notice itself; the
        /// Finished handler raises it by hand after adding the node. Gives the display name, two
        /// spaces, then the cumulated byte count, or an empty string while the tree is empty.
        /// </summary>
        public string RootNodeText
        {
            get
            {
                if (this.nodes.Count > 0)
                {
                    ISyncFolderSelectionNode rootNode = this.nodes[0];
                    return rootNode.DisplayName + "  " + rootNode.BytesCountCumulated;
                }
                return string.Empty;
            }
        }

        public ImageSource LoadingImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("loading"); }
        }

        public Visibility LoadingImageVisibility
        {
            get { return this.loadingImageVisibility; }
            private set { Set(() => this.LoadingImageVisibility, ref this.loadingImageVisibility, value); }
        }

        public string ErrorMessageText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserSelectiveSyncErrorMessageText"); }
        }

        public Visibility ErrorMessageVisibility
        {
            get { return this.errorMessageVisibility; }
            private set { Set(() => this.ErrorMessageVisibility, ref this.errorMessageVisibility, value); }
        }

        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "no uri")]
        public ImageSource HelpImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("icon_help_active"); }
        }

        public string HelpToolTipText
        {
            get { return this.Branding.GetBrandingValue<string>("HelpToolTipText"); }
        }

        public ICommand SpaceCommand { get; private set; }

        public override bool ConfirmToClose()
        {
            // Stand-alone mode closes at once; otherwise the answer from the quit confirmation
            // popup decides whether closing goes ahead.
            if (this.isStandAlone)
            {
                return true;
            }
            return this.dialogService.ShowPopupDialog(new ConfirmToQuitViewModel(
                this.Branding.GetBrandingValue<string>("ConfigUserWizardConfirmToQuitText"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardContinueCommandContent"),
                this.Branding.GetBrandingValue<string>("ConfigUserWizardQuitCommandContent"),
                this.Branding));
        }

        public override void OnWizardClosed(bool result)
        {
            // Nothing is saved when the wizard closes without acceptance, unless it was already
            // irrevocably accepted.
            if (!result && !this.userWizardData.IsWizardIrrevocablyAccepted)
            {
                return;
            }
            // If no analysis has finished there is no tree, and nothing is written.
            if (this.nodes.Count > 0)
            {
                SelectiveSyncDialogResult dialogResult = new SelectiveSyncDialogResult(
                    this.userWizardData.UserDataFolderPath);
                SyncFolderSelectionModel selectionModel = new SyncFolderSelectionModel();
                // SyncFolderSelectionModel turns the root node's check states into an exclusion
                // node, which is written through a result object bound to the user's data folder
                // path.
                dialogResult.PersistChanges(selectionModel.GetExclusionNode(this.nodes[0]));
            }
        }

        public override void OnPageActivated()
        {
            // If not invoked in stand alone mode, this page automatically skips if size limit not exceeded.
            if (!this.isStandAlone && !this.userWizardData.IsExceedingUsedSpaceLimitToOfferSelectiveSync)
            {
                this.WizardController.ActivateRegularPageByOffset(1);
                return;
            }
            // Reached only when the page is really shown, so the tracking event counts real views
            // and carries the user name and hashed account id.
            this.trackingService.TrackEventForUser(
                "pi.setup.selectivesync.index",
                null,
                this.userWizardData.UserName,
                this.userWizardData.HashedUasAccountId);
            StartBackgroundWorker();
        }

        public override void OnPageDeactivated()
        {
            // Leaving the page mid-analysis aborts it, so a later return starts a fresh analysis.
            CleanupBackgroundWorker();
        }

        protected override bool CanExecuteCommandCancel()
        {
            return true;
        }

        protected override void OnCommandCancelExecuted()
        {
            this.WizardController.StartToCloseWizard(false, false);
        }

        protected override bool CanExecuteCommandAccept()
        {
            // Accept is disabled while an analysis is attached and enabled again once it finishes,
            // fails or is cleaned up.
            return (this.selectiveSyncAnalysis == null);
        }

        protected override void OnCommandAcceptExecuted()
        {
            if (this.isStandAlone)
            {
                this.WizardController.StartToCloseWizard(true, true);
                return;
            }
            this.WizardController.ActivateRegularPageByOffset(1);
        }

        private static void OnCommandSpaceExecuted(object parameter)
        {
            ISyncFolderSelectionNode node = parameter as ISyncFolderSelectionNode;
            if (node != null)
            {
                // A null (indeterminate) state counts as checked, so it becomes false; true
                // becomes false and false becomes true.
                node.IsChecked = !(node.IsChecked ?? true);
            }
        }

        private void StartBackgroundWorker()
        {
            // The metadata store reads from the program configuration's data folder, while
            // OnWizardClosed saves to the wizard data's folder path.
            MetaDataStoreJson metaDataStore = new MetaDataStoreJson(this.ProgramConfiguration.UserDataFolderPath);
            SessionManager sessionManager = new SessionManager(
                this.ProgramConfiguration.UasUrl,
                this.ProgramConfiguration.UasSmartdriveServiceId);
            ServerInspectorConfigurator serverInspectorConfigurator = new ServerInspectorConfigurator();
            this.selectiveSyncAnalysis = new SelectiveSyncAnalysis(
                this.ProgramConfiguration,
                this.trackingService,
                metaDataStore,
                sessionManager,
                serverInspectorConfigurator,
                this.userWizardData.UserName,
                this.userWizardData.Password,
                this.userWizardData.HasUserChanged);
            // The handler is attached before StartAnalysis so a state change raised while starting
            // is not missed.
            this.selectiveSyncAnalysis.StateChangedEvent += HandleSelectiveSyncAnalysisEvent;
            this.selectiveSyncAnalysis.StartAnalysis();
            this.LoadingImageVisibility = Visibility.Visible;
            // The field is now non-null, so this refresh disables Accept.
            this.AcceptCommand.RaiseCanExecuteChanged();
        }

        private void CleanupBackgroundWorker()
        {
            // The null check makes repeated calls harmless; the Finished and Failed branches and
            // OnPageDeactivated can all reach this.
            if (this.selectiveSyncAnalysis != null)
            {
                this.selectiveSyncAnalysis.AbortAnalysis();
                // Unsubscribing and clearing the field stop a late event from an aborted analysis
                // from changing the page.
                this.selectiveSyncAnalysis.StateChangedEvent -= HandleSelectiveSyncAnalysisEvent;
                this.selectiveSyncAnalysis = null;
                this.LoadingImageVisibility = Visibility.Collapsed;
                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "need to catch all exceptions")]
        private void HandleSelectiveSyncAnalysisEvent(object sender, EventArgs e)
        {
            Logger.Debug("...");
            // Application.Current can be null while the program is shutting down, and then there
            // is no dispatcher to marshal to.
            Application app = Application.Current;
            if (app == null)
            {
                Logger.Debug("cannot handle event (app already expired).");
                return;
            }
            if (!app.Dispatcher.CheckAccess())
            {
                // Invoke runs this same handler synchronously on the UI thread, because Nodes and
                // the visibility properties are bound to the view and must change there.
                app.Dispatcher.Invoke(
                    new EventHandler<EventArgs>(HandleSelectiveSyncAnalysisEvent),
                    sender,
                    e);
                return;
            }
            // Only state changes of the live analysis are handled; Cleanup nulls the field, and an
            // event queued before it must not reach the switch.
            if (sender != this.selectiveSyncAnalysis)
            {
                return;
            }

            // Only the Finished and Failed states change the page; any other state is ignored and
            // the loading image stays visible.
            switch (this.selectiveSyncAnalysis.State)
            {
                case SelectiveSyncAnalysisState.Finished:
                    {
                        // SummaryRoot is read before CleanupBackgroundWorker, because the cleanup
                        // nulls the analysis field.
                        SummaryDirNode summaryRoot = this.selectiveSyncAnalysis.SummaryRoot;
                        CleanupBackgroundWorker();
                        // The summary tree becomes one root node whose default name comes from the
                        // branding value for the sync folder.
                        this.nodes.Add(
                            new SyncFolderSelectionNode(
                                summaryRoot,
                                this.Branding.GetBrandingValue<string>("DefaultSyncDirName")));
                        RaisePropertyChanged(() => this.RootNodeText);
                        // Nodes is a fixed collection instance, so its own change event plus this
                        // notice keep the bound tree in step.
                        RaisePropertyChanged(() => this.Nodes);
                        this.NodeTreeVisibility = Visibility.Visible;
                        break;
                    }
                case SelectiveSyncAnalysisState.Failed:
                    // On failure the tree stays empty and Accept becomes enabled again, so the
                    // user can continue without excluding anything.
                    CleanupBackgroundWorker();
                    this.ErrorMessageVisibility = Visibility.Visible;
                    break;
            }
        }
    }
}
