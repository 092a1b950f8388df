/*
 * Drives a tray icon and its context menu. Sync processor state reports become a tray icon, a
 * tooltip, a status menu text, an optional error balloon and the action a double click performs.
 * Menu clicks become tracking calls, folder or browser openings, or public events for other code
 * to handle. Reports enter through SyncProcessorStateChanged, which moves to the UI dispatcher and
 * routes by run state to the UpdateTrayAndMenu* helpers; all of these end in UpdateTrayAndMenu.
 * The status menu text is rebuilt from two fields: the sync-state line and the per-file progress
 * line fed separately by FileProgressDisplayTextChanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using NLog;
using SharedCode.Interfaces;
using SmartDriveSync.Enums;
using SmartDriveSync.Interfaces;
using SmartDriveSync.Models;
using Hardcodet.Wpf.TaskbarNotification;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;

namespace SmartDriveSync.ViewModels
{
    /// <summary>
    /// Implements the sync processor, client scan, server scan and file progress listener
    /// interfaces. Only the sync processor state and the file progress text change what is shown;
    /// the two scan callbacks are empty.
    /// </summary>
    public class ContextMenuViewModel : IContextMenuViewModel,
        INotifyPropertyChanged,
        JalneTia.PcSync.Logic.Sync.Common.Contracts.ISyncProcessorStateListener,
        JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.IClientScanStateListener,
        JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.IServerScanStateListener,
        IFileProgressDisplayTextListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lookup by key for every fixed text, icon and URL. Values are read at the moment they are
        /// needed, not cached.
        /// </summary>
        private readonly IBranding branding;
        private readonly ITrackingService trackingService;
        private readonly IExplorerTool explorerTool;
        private readonly IUserWizardController userWizardController;
        private readonly IBalloonViewModel balloonViewModel;
        private readonly JalneTia.PcSync.Logic.Utilities.Contracts.Processes.IProcessService processService;
        private readonly IByteUnitsFormatter byteUnitsFormatter;

        /// <summary>
        /// True for every run state except Stopped. Rewritten on each sync processor report, and
        /// also settable from outside through IsActive.
        /// </summary>
        private bool isActive;

        private string menuTextShowStatus;

        /// <summary>
        /// Sync-state line of the status menu text. Each UpdateTrayAndMenu call replaces it, either
        /// with a branding value looked up by key or with text a caller composed. It stays null
        /// until the first update.
        /// </summary>
        private string menuTextSync;
        /// <summary>
        /// Per-file progress line. FileProgressDisplayTextChanged replaces it, and
        /// UpdateTrayAndMenu clears it for every state except in-progress.
        /// </summary>
        private string menuTextSingleFileTransfer;

        private string trayToolTipText;

        private Icon trayIcon;

        private bool shouldShowExtendedFeatureMenuItem;

        /// <summary>
        /// Chosen by the last UpdateTrayAndMenu call and read only by the double-click handler. It
        /// keeps its value until the next state update.
        /// </summary>
        private DoubleClickAction currentDoubleClickAction;
        /// <summary>
        /// True only while the ShowUpdateViewEvent handlers are running; it is reset as soon as
        /// they return.
        /// </summary>
        private bool isUpdateViewOpen;

        /// <summary>
        /// Rejects each null dependency with ArgumentNullException before storing anything, so the
        /// rest of the class uses the fields without null checks. Until the first state report, the
        /// menu and tooltip show the stopped text with the no-connection icon, and a double click
        /// opens the sync folder.
        /// </summary>
        public ContextMenuViewModel(
            IBranding branding,
            IExplorerTool explorerTool,
            IUserWizardController userWizardController,
            IBalloonViewModel balloonViewModel,
            ITrackingService trackingService,
            JalneTia.PcSync.Logic.Utilities.Contracts.Processes.IProcessService processService,
            IByteUnitsFormatter byteUnitsFormatter)
        {
            Logger.Info("+++");

            if (branding == null) { throw new ArgumentNullException("branding"); }
            if (explorerTool == null) { throw new ArgumentNullException("explorerTool"); }
            if (userWizardController == null) { throw new ArgumentNullException("userWizardController"); }
            if (balloonViewModel == null) { throw new ArgumentNullException("balloonViewModel"); }
            if (trackingService == null) { throw new ArgumentNullException("trackingService"); }
            if (processService == null) { throw new ArgumentNullException("processService"); }
            if (byteUnitsFormatter == null) { throw new ArgumentNullException("byteUnitsFormatter"); }

            this.branding = branding;
            this.explorerTool = explorerTool;
            this.userWizardController = userWizardController;
            this.balloonViewModel = balloonViewModel;
            this.trackingService = trackingService;
            this.processService = processService;
            this.byteUnitsFormatter = byteUnitsFormatter;

            // menuTextSync and menuTextSingleFileTransfer are still null here. The first
            // UpdateMenuTextShowStatus call replaces this initial status text.
            MenuTextShowStatus = this.branding.GetBrandingValue<string>("TrayToolTipTextStopped");

            // Written to the field, not through the private setter, so no PropertyChanged is
            // raised for the tooltip. This has no effect during construction, since nobody can
            // subscribe before the instance exists.
            this.trayToolTipText = this.branding.GetBrandingValue<string>("TrayToolTipTextStopped");

            TrayIcon = this.branding.GetBrandingValue<Icon>("sync_noconnection");

            currentDoubleClickAction = DoubleClickAction.OpenWindowsExplorer;

            this.isUpdateViewOpen = false;

            Logger.Info("---");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// None of these events carries data: every raiser below passes null as the EventArgs, so
        /// handlers must not read the argument.
        /// </summary>
        public event EventHandler<EventArgs> StartSyncEvent;

        public event EventHandler<EventArgs> StopSyncEvent;

        public event EventHandler<EventArgs> CloseApplicationEvent;

        public event EventHandler<EventArgs> InstallExtendedFeaturesEvent;

        public event EventHandler<EventArgs> ShowUpdateViewEvent;

        public event EventHandler<EventArgs> OpenUserWizardEvent;

        public event EventHandler<EventArgs> ShowSettingsEvent;

        public event EventHandler<EventArgs> OpenSpacePageEvent;

        /// <summary>
        /// Exposes the injected controller for binding; it cannot be null after construction.
        /// </summary>
        public IUserWizardController UserWizardController
        {
            get { return this.userWizardController; }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool ShouldShowExtendedFeatureMenuItem
        {
            get { return this.shouldShowExtendedFeatureMenuItem; }
            set
            {
                this.shouldShowExtendedFeatureMenuItem = value;
                this.OnPropertyChanged(nameof(this.ShouldShowExtendedFeatureMenuItem));
            }
        }

        /// <summary>
        /// Public setter, but SyncProcessorStateChanged overwrites the value on each report.
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                this.isActive = value;
                this.OnPropertyChanged(nameof(this.IsActive));
            }
        }

        /// <summary>
        /// After construction only UpdateTrayAndMenu changes this, producing the application name,
        /// CR LF, then the tooltip text for the current state.
        /// </summary>
        public string TrayToolTipText
        {
            get
            {
                return this.trayToolTipText;
            }
            private set
            {
                this.trayToolTipText = value;
                this.OnPropertyChanged(nameof(this.TrayToolTipText));
            }
        }

        /// <summary>
        /// Set from a branding icon key on each state update. The no-connection icon is shown both
        /// for a stopped sync and for a lost connection.
        /// </summary>
        public Icon TrayIcon
        {
            get
            {
                return this.trayIcon;
            }
            private set
            {
                this.trayIcon = value;
                this.OnPropertyChanged(nameof(this.TrayIcon));
            }
        }

        /// <summary>
        /// Resolved on every read; also used as the target of the feedback menu command.
        /// </summary>
        public string FeedbackUrl
        {
            get { return this.branding.GetBrandingValue<string>("FeedbackUrl"); }
        }

        /// <summary>
        /// Normally written by UpdateMenuTextShowStatus, which combines the sync line and the
        /// per-file line.
        /// </summary>
        public string MenuTextShowStatus
        {
            get
            {
                return this.menuTextShowStatus;
            }
            set
            {
                this.menuTextShowStatus = value;
                this.OnPropertyChanged(nameof(this.MenuTextShowStatus));
            }
        }

        /// <summary>
        /// This and the other MenuText* getters read the branding value on every access and raise
        /// no PropertyChanged. A binding therefore picks up a changed branding value only when it
        /// reads the property again.
        /// </summary>
        public string MenuTextShowSettings
        {
            get { return this.branding.GetBrandingValue<string>("MenuTextShowSettings"); }
        }

        public string MenuTextUpdateView
        {
            get { return this.branding.GetBrandingValue<string>("MenuTextUpdateView"); }
        }

        public string MenuTextMoreSpace
        {
            get { return this.branding.GetBrandingValue<string>("MenuTextMoreSpace"); }
        }

        public string MenuTextShowHelp
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextShowHelp");
            }
        }

        public string MenuTextFeedback
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextFeedback");
            }
        }

        public string MenuTextOpen
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextOpen");
            }
        }

        public string MenuTextStartSync
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextStartSync");
            }
        }

        public string MenuTextStopSync
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextStopSync");
            }
        }

        public string MenuTextClose
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextClose");
            }
        }

        public string MenuTextEnableExtendedFeatures
        {
            get
            {
                return this.branding.GetBrandingValue<string>("MenuTextEnableExtendedFeatures");
            }
        }

        #region Commands
        /// <summary>
        /// Each read builds a new SimpleCommand that ignores its parameter and calls the matching
        /// private handler, so two reads never return the same instance.
        /// </summary>
        public System.Windows.Input.ICommand CommandDoubleClick
        {
            get { return new SimpleCommand(x => this.MyTrayIconTrayMouseDoubleClick()); }
        }

        public System.Windows.Input.ICommand CommandShowSettings
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdShowSettings()); }
        }

        public System.Windows.Input.ICommand CommandMoreSpace
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdMoreSpace()); }
        }

        public System.Windows.Input.ICommand CommandHelp
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdHelp()); }
        }

        public System.Windows.Input.ICommand CommandFeedback
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdFeedback()); }
        }

        public System.Windows.Input.ICommand CommandClose
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdClose()); }
        }

        public System.Windows.Input.ICommand CommandOpen
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdOpen()); }
        }

        public System.Windows.Input.ICommand CommandStartSync
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdStartSync()); }
        }

        public System.Windows.Input.ICommand CommandStopSync
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdStopSync()); }
        }

        public System.Windows.Input.ICommand CommandEnableExtendedFeatures
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdEnableExtendedFeatures()); }
        }

        public System.Windows.Input.ICommand CommandShowUpdateView
        {
            get { return new SimpleCommand(x => this.MyTrayIconCmdShowUpdateView()); }
        }
        #endregion

        #region Callbacks to control changes
        /// <summary>
        /// Entry point for sync processor reports; it may be called from any thread.
        /// </summary>
        public void SyncProcessorStateChanged(JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.SyncProcessorState newState)
        {
            var currentApp = System.Windows.Application.Current;
            // Without a current application there is no dispatcher to post to. The report is
            // dropped after a debug log, and nothing shown changes.
            if (currentApp == null)
            {
                Logger.Debug("cannot handle this notification (app already expired).");
                return;
            }

            // Off the UI thread, the method posts itself to the dispatcher and returns at once.
            // The posted call passes this check and runs the rest, so reports apply later than
            // they were sent, in the order they were posted.
            if (!currentApp.Dispatcher.CheckAccess())
            {
                currentApp.Dispatcher.BeginInvoke(new Action(() => { this.SyncProcessorStateChanged(newState); }));
                return;
            }

            // IsActive is set before the switch and for every run state, including ones the switch
            // does not handle. Only Stopped makes it false; Starting and Started both count as
            // active.
            this.IsActive = !(newState.RunState == JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.RunState.Stopped);

            // Started splits on two flags. Connected and balanced shows in sync; connected but
            // unbalanced shows progress; not connected shows no connection whatever IsBalanced
            // says. Starting always shows progress. Any other run state changes only IsActive.
            switch (newState.RunState)
            {
                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.RunState.Started:
                    if (newState.IsConnected && newState.IsBalanced)
                    {
                        this.UpdateTrayAndMenuForInSync();
                    }
                    else if (newState.IsConnected && !newState.IsBalanced)
                    {
                        this.UpdateTrayAndMenuForInProgress(newState.TransferInfo);
                    }
                    else
                    {
                        this.UpdateTrayAndMenuForNoConnection();
                    }
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.RunState.Stopped:
                    this.UpdateTrayAndMenuFromStopResult(newState.StopResult);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.RunState.Starting:
                    this.UpdateTrayAndMenuForInProgress(newState.TransferInfo);
                    break;
            }
        }

        public void ClientScanStateChanged(JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.ClientScanState newState)
        {
            // nothing to show here
        }

        public void ServerScanStateChanged(JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.ServerScanState newState)
        {
            // nothing to show here
        }

        /// <summary>
        /// Unlike SyncProcessorStateChanged, this does not move to the dispatcher: the field write
        /// and the PropertyChanged for MenuTextShowStatus happen on the caller's thread. The text
        /// stays until the next update that clears it.
        /// </summary>
        public void FileProgressDisplayTextChanged(string newText)
        {
            this.menuTextSingleFileTransfer = newText;
            this.UpdateMenuTextShowStatus();
        }
        #endregion

        #region private Tray icon commands
        /// <summary>
        /// Only raises the event; closing is left to its handlers, and no tracking event is
        /// recorded.
        /// </summary>
        private void MyTrayIconCmdClose()
        {
            Logger.Info("+++");
            this.OnCloseApplicationEvent();
            Logger.Info("---");
        }

        /// <summary>
        /// The tracking event is sent before the folder is opened, on every click.
        /// </summary>
        private void MyTrayIconCmdOpen()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.openfolder.button.index", "ns_type=hidden");
            this.explorerTool.OpenSyncFolder();

            Logger.Info("---");
        }

        private void MyTrayIconCmdStartSync()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.syncstart.button.index", "ns_type=hidden");
            this.OnStartSyncEvent();

            Logger.Info("---");
        }

        private void MyTrayIconCmdStopSync()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.syncstop.button.index", "ns_type=hidden");
            this.OnStopSyncEvent();

            Logger.Info("---");
        }

        /// <summary>
        /// The flag is set around a synchronous raise. A call that re-enters while a handler is
        /// still running returns without raising again; once the handlers return, the next click
        /// raises normally. Unlike most menu handlers, it records no tracking event.
        /// </summary>
        private void MyTrayIconCmdShowUpdateView()
        {
            Logger.Info("+++");

            if (!isUpdateViewOpen)
            {
                // only open one instance
                isUpdateViewOpen = true;
                this.OnShowUpdateViewEvent();
                isUpdateViewOpen = false;
            }

            Logger.Info("---");
        }

        private void MyTrayIconCmdShowSettings()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.settings.button.index", "ns_type=hidden");
            this.OnShowSettingsEvent();

            Logger.Info("---");
        }

        /// <summary>
        /// The URL is resolved from branding at click time, so a changed branding value takes
        /// effect on the next click.
        /// </summary>
        private void MyTrayIconCmdMoreSpace()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.accountupgrade.button.index", "ns_type=hidden");
            var url = this.branding.GetBrandingValue<string>("BuyMoreSpaceUrl");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(url);

            Logger.Info("---");
        }

        private void MyTrayIconCmdHelp()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.openhelpsite.button.index", "ns_type=hidden");
            var url = this.branding.GetBrandingValue<string>("HelpsiteUrl");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(url);

            Logger.Info("---");
        }

        /// <summary>
        /// Uses the FeedbackUrl property, which resolves the same branding key on each read.
        /// </summary>
        private void MyTrayIconCmdFeedback()
        {
            Logger.Info("+++");

            this.trackingService.TrackEvent("event.contextmenu.feedback.button.index", "ns_type=hidden");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(this.FeedbackUrl);

            Logger.Info("---");
        }

        /// <summary>
        /// Acts on the action chosen by the last state update. For example, after an
        /// AuthorizationFailed stop it raises OpenUserWizardEvent instead of opening the folder,
        /// until a later update resets the action. Each case records its own tracking key first. A
        /// value with no case only writes the log lines.
        /// </summary>
        private void MyTrayIconTrayMouseDoubleClick()
        {
            Logger.Info("+++");

            switch (this.currentDoubleClickAction)
            {
                case DoubleClickAction.OpenWindowsExplorer:
                    this.trackingService.TrackEvent("event.traydoubleclick.openfolder.button.index", "ns_type=hidden");
                    this.explorerTool.OpenSyncFolder();
                    break;

                case DoubleClickAction.OpenMainWebSite:
                    this.trackingService.TrackEvent("event.traydoubleclick.openwebsite.button.index", "ns_type=hidden");
                    var websiteUrl = this.branding.GetBrandingValue<string>("WebsiteUrl");
                    this.processService.OpenUrlInDefaultBrowserAndIgnoreException(websiteUrl);
                    break;

                case DoubleClickAction.OpenAccountSettings:
                    this.trackingService.TrackEvent("event.traydoubleclick.settingsuser.button.index", "ns_type=hidden");
                    this.OnOpenUserWizardEvent();
                    break;

                case DoubleClickAction.OpenStorageSettings:
                    this.trackingService.TrackEvent("event.traydoubleclick.settingsstorage.button.index", "ns_type=hidden");
                    this.OnOpenSpacePageEvent();
                    break;

                case DoubleClickAction.OpenHelpSite:
                    this.trackingService.TrackEvent("event.traydoubleclick.openhelpsite.button.index", "ns_type=hidden");
                    var url = this.branding.GetBrandingValue<string>("HelpsiteUrl");
                    this.processService.OpenUrlInDefaultBrowserAndIgnoreException(url);
                    break;

                case DoubleClickAction.OpenBuyMoreSpaceUrl:
                    this.trackingService.TrackEvent("event.traydoubleclick.accountupgrade.button.index", "ns_type=hidden");
                    var buyMoreSpaceUrl = this.branding.GetBrandingValue<string>("BuyMoreSpaceUrl");
                    this.processService.OpenUrlInDefaultBrowserAndIgnoreException(buyMoreSpaceUrl);
                    break;
            }

            Logger.Info("---");
        }

        /// <summary>
        /// Only raises the event; no tracking event is recorded for this menu item.
        /// </summary>
        private void MyTrayIconCmdEnableExtendedFeatures()
        {
            Logger.Info("+++");
            this.OnInstallExtendedFeaturesEvent();
            Logger.Info("---");
        }
        #endregion

        #region private UpdateTrayAndMenus*
        /// <summary>
        /// Uses the same key for the tooltip and the menu text, clears the per-file line and shows
        /// no balloon.
        /// </summary>
        private void UpdateTrayAndMenuForInSync()
        {
            this.UpdateTrayAndMenu(
                "sync_ok",
                "TrayToolTipTextInSync",
                "TrayToolTipTextInSync",
                null,
                true,
                null,
                DoubleClickAction.OpenWindowsExplorer);
        }

        private void UpdateTrayAndMenuForInProgress(JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.TransferInfo transferInfo)
        {
            // The in-progress tooltip key also opens the menu text built below; the tray tooltip
            // itself comes from the same key inside UpdateTrayAndMenu.
            var trayTooltip = this.branding.GetBrandingValue<string>("TrayToolTipTextInProgress");

            var menuText = this.branding.GetBrandingValue<string>("MenuInfoTextAnalysing");
            // With no transfer info, the line stays the analysing text. Otherwise a file count of
            // exactly 1 picks the singular format: FileCount 1 uses MenuInfoTextTransferInfoOne,
            // while 0 or 5 use MenuInfoTextTransferInfo. Each is formatted with the count as
            // argument 0 and the byte size, cast to ulong and formatted, as argument 1.
            if (transferInfo != null)
            {
                menuText = string.Format(
                    this.branding.GetBrandingValue<string>(
                        transferInfo.FileCount == 1
                            ? "MenuInfoTextTransferInfoOne"
                            : "MenuInfoTextTransferInfo"),
                    transferInfo.FileCount,
                    this.byteUnitsFormatter.Format((ulong)transferInfo.FileBytes));
            }

            // The combined text goes to the menu, not the tray. It is passed as the literal menu
            // text with a null menu key, and clearing is off. The status therefore reads: progress
            // title, transfer line, then the current file line.
            trayTooltip = trayTooltip + "\n" + menuText;

            this.UpdateTrayAndMenu(
                "sync_progress",
                "TrayToolTipTextInProgress",
                null,
                trayTooltip,
                false,
                null,
                DoubleClickAction.OpenWindowsExplorer);
        }

        /// <summary>
        /// Same shape as the in-sync update with the no-connection icon and text; the per-file line
        /// is cleared and no balloon is shown.
        /// </summary>
        private void UpdateTrayAndMenuForNoConnection()
        {
            this.UpdateTrayAndMenu(
                "sync_noconnection",
                "TrayToolTipTextNoConnection",
                "TrayToolTipTextNoConnection",
                null,
                true,
                null,
                DoubleClickAction.OpenWindowsExplorer);
        }

        /// <summary>
        /// Every stop code except NormalStop uses the error icon and, apart from the default
        /// branch, shows an error balloon. Several codes take a specific tooltip but the generic
        /// stopped text for the menu. Unknown codes fall to the default: general error, no balloon.
        /// </summary>
        private void UpdateTrayAndMenuFromStopResult(JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResult stopResult)
        {
            // Besides icon and text, each code sets the double-click target. AuthorizationFailed
            // goes to account settings, server capacity to storage settings, and both traffic
            // codes to the buy-more-space URL. The resource count, permission and reparse point
            // codes go to the help site, and name mapping conflicts to the main web site. All
            // others go to the sync folder.
            switch (stopResult.ResultCode)
            {
                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.NormalStop:
                    // always an intended stop, no message needed
                    this.UpdateTrayAndMenu("sync_noconnection", "TrayToolTipTextStopped", "TrayToolTipTextStopped", null, true, null, DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.AuthorizationFailed:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "TrayToolTipTextAuthorizationFailed", "TrayToolTipTextAuthorizationFailed", null, true, "BalloonAuthorizationFailed", DoubleClickAction.OpenAccountSettings);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.StorageCapacityLocalExceeded:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "TrayToolTipTextStorageLocalFull", "TrayToolTipTextStorageLocalFull", null, true, "BalloonStorageCapacityLocalExceeded", DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.StorageCapacityServerExceeded:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "TrayToolTipTextStorageServerFull", "TrayToolTipTextStorageServerFull", null, true, "BalloonStorageCapacityServerExceeded", DoubleClickAction.OpenStorageSettings);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.MaxNumberOfResourcesExceeded:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipMaxNumberOfResourcesExceeded", "TrayToolTipTextStopped", null, true, "BalloonMaxNumberOfResourcesExceeded", DoubleClickAction.OpenHelpSite);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.MaxNumberOfResourcesInCollectionExceeded:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipMaxNumberOfResourcesInCollectionExceeded", "TrayToolTipTextStopped", null, true, "BalloonMaxNumberOfResourcesInCollectionExceeded", DoubleClickAction.OpenWindowsExplorer);
                    break;

                // This code and FileSystemPathTooLong put stopResult.Path into the menu text
                // through UpdateTrayAndMenuWithErrorFilePath. No other stop code shows a path.
                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileSizeLimitExceeded:
                    // severe reason => message needed
                    this.UpdateTrayAndMenuWithErrorFilePath(stopResult.Path,
                        "sync_meldung",
                        "ToolTipFileSizeLimitExceeded",
                        "BalloonFileSizeLimitExceeded",
                        DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileSystemNameMappingConflict:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipFileSystemNameMappingConflict", "TrayToolTipTextStopped", null, true, "BalloonFileSystemNameMappingConflict", DoubleClickAction.OpenMainWebSite);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileSystemPathTooLong:
                    // severe reason => message needed
                    this.UpdateTrayAndMenuWithErrorFilePath(stopResult.Path,
                        "sync_meldung",
                        "ToolTipFileSystemPathTooLong",
                        "BalloonFileSystemPathTooLong",
                        DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.DownloadTrafficExhausted:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipDownloadTrafficExhausted", "TrayToolTipTextStopped", null, true, "BalloonDownloadTrafficExhausted", DoubleClickAction.OpenBuyMoreSpaceUrl);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.UploadTrafficExhausted:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipUploadTrafficExhausted", "TrayToolTipTextStopped", null, true, "BalloonUploadTrafficExhausted", DoubleClickAction.OpenBuyMoreSpaceUrl);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.EnvironmentNotReady:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipEnvironmentNotReady", "TrayToolTipTextStopped", null, true, "BalloonEnvironmentNotReady", DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.LocalSyncDirNotReady:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipLocalSyncDirNotReady", "TrayToolTipTextStopped", null, true, "BalloonLocalSyncDirNotReady", DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.RemoteSyncDirNotReady:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipRemoteSyncDirNotReady", "TrayToolTipTextStopped", null, true, "BalloonRemoteSyncDirNotReady", DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileLengthInvalid:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipFileLengthInvalid", "TrayToolTipTextStopped", null, true, "BalloonFileLengthInvalid", DoubleClickAction.OpenWindowsExplorer);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileSystemPermissionProblem:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipFileSystemPermissionProblem", "TrayToolTipTextStopped", null, true, "BalloonFileSystemPermissionProblem", DoubleClickAction.OpenHelpSite);
                    break;

                case JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses.StopResultCode.FileSystemReparsePointConflict:
                    // severe reason => message needed
                    this.UpdateTrayAndMenu("sync_meldung", "ToolTipFileSystemReparsePointConflict", "TrayToolTipTextStopped", null, true, "BalloonFileSystemReparsePointConflict", DoubleClickAction.OpenHelpSite);
                    break;

                default:
                    this.UpdateTrayAndMenu("sync_meldung", "TrayToolTipTextGeneralError", "TrayToolTipTextGeneralError", null, true, null, DoubleClickAction.OpenWindowsExplorer);
                    break;
            }
        }

        /// <summary>
        /// Builds the menu text as: stopped text, newline, tooltip text, colon, newline, path. For
        /// example, path C:\Sync\a.bin gives "Stopped\nTooltip:\nC:\Sync\a.bin", where those words
        /// stand for the branding texts. A null path appends nothing. The tray tooltip uses the
        /// tooltip key alone, the per-file line is cleared, and the balloon key is passed through.
        /// </summary>
        private void UpdateTrayAndMenuWithErrorFilePath(string path, string iconResourceName, string tooltipResourceName, string balloonResourceName, DoubleClickAction doubleClickAction)
        {
            var trayToolTip = this.branding.GetBrandingValue<string>("TrayToolTipTextStopped");
            trayToolTip += "\n";
            trayToolTip += this.branding.GetBrandingValue<string>(tooltipResourceName);
            trayToolTip += ":\n";
            trayToolTip += path;

            this.UpdateTrayAndMenu(
                iconResourceName,
                tooltipResourceName,
                null,
                trayToolTip,
                true,
                balloonResourceName,
                doubleClickAction);
        }

        /// <summary>
        /// Common end point of every state update. It sets the icon, the sync line, the per-file
        /// line, the status text, the tooltip and the double-click action in that order, then shows
        /// the balloon if a key is given.
        /// </summary>
        private void UpdateTrayAndMenu(string iconResourceName, string tooltipResourceName, string menuTextResourceName, string menuText, bool clearMenuTextSingleFileTransfer, string balloonResourceName, DoubleClickAction doubleClickAction)
        {
            // The application name opens the tooltip and is the balloon title.
            var trayText = this.branding.GetBrandingValue<string>("ApplicationName");

            this.TrayIcon = this.branding.GetBrandingValue<Icon>(iconResourceName);

            // A non-empty key takes precedence over the literal text, and callers pass one or the
            // other. If both are null, menuTextSync becomes null, and UpdateMenuTextShowStatus
            // skips it.
            this.menuTextSync = !string.IsNullOrEmpty(menuTextResourceName) ? this.branding.GetBrandingValue<string>(menuTextResourceName) : menuText;

            // The clear must happen before UpdateMenuTextShowStatus, so that the rebuilt status
            // drops the old per-file line.
            if (clearMenuTextSingleFileTransfer)
            {
                this.menuTextSingleFileTransfer = string.Empty;
            }

            this.UpdateMenuTextShowStatus();

            // Joined with CR LF, while the menu texts built elsewhere use a bare LF.
            this.TrayToolTipText = trayText + "\r\n" + this.branding.GetBrandingValue<string>(tooltipResourceName);

            this.currentDoubleClickAction = doubleClickAction;

            // tray balloon
            if (!string.IsNullOrEmpty(balloonResourceName))
            {
                // The balloon always uses the Error icon. Among the shown callers, only stop codes
                // other than NormalStop pass a balloon key, and the default case does not.
                this.balloonViewModel.ShowBalloonTip(trayText, this.branding.GetBrandingValue<string>(balloonResourceName), BalloonIcon.Error, null);
            }
        }

        /// <summary>
        /// Joins the sync line and the per-file line with a newline, skipping null or empty parts.
        /// "Stopped" with no file text gives "Stopped"; "A" and "B" give "A\nB". An empty sync line
        /// with file text "x" gives "\nx", with a leading newline.
        /// </summary>
        private void UpdateMenuTextShowStatus()
        {
            var statusText = string.Empty;
            if (!string.IsNullOrEmpty(this.menuTextSync))
            {
                statusText += this.menuTextSync;
            }

            if (!string.IsNullOrEmpty(this.menuTextSingleFileTransfer))
            {
                statusText += "\n";
                statusText += this.menuTextSingleFileTransfer;
            }

            this.MenuTextShowStatus = statusText;
        }
        #endregion

        /// <summary>
        /// Handlers run synchronously on the thread that set the property.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// All On*Event raisers follow one pattern. With no subscribers nothing happens. Otherwise
        /// handlers receive this as sender and null arguments, and run synchronously before the
        /// calling menu handler writes its exit log line.
        /// </summary>
        private void OnStartSyncEvent()
        {
            if (this.StartSyncEvent != null)
            {
                this.StartSyncEvent(this, null);
            }
        }

        private void OnStopSyncEvent()
        {
            if (this.StopSyncEvent != null)
            {
                this.StopSyncEvent(this, null);
            }
        }

        private void OnCloseApplicationEvent()
        {
            if (this.CloseApplicationEvent != null)
            {
                this.CloseApplicationEvent(this, null);
            }
        }

        private void OnInstallExtendedFeaturesEvent()
        {
            if (this.InstallExtendedFeaturesEvent != null)
            {
                this.InstallExtendedFeaturesEvent(this, null);
            }
        }

        /// <summary>
        /// Runs while isUpdateViewOpen is true, so the guard in MyTrayIconCmdShowUpdateView covers
        /// exactly these handlers.
        /// </summary>
        private void OnShowUpdateViewEvent()
        {
            if (this.ShowUpdateViewEvent != null)
            {
                this.ShowUpdateViewEvent(this, null);
            }
        }

        /// <summary>
        /// Raised only by a double click whose action is OpenAccountSettings.
        /// </summary>
        private void OnOpenUserWizardEvent()
        {
            if (this.OpenUserWizardEvent != null)
            {
                this.OpenUserWizardEvent(this, null);
            }
        }

        private void OnShowSettingsEvent()
        {
            if (this.ShowSettingsEvent != null)
            {
                this.ShowSettingsEvent(this, null);
            }
        }

        /// <summary>
        /// Raised only by a double click whose action is OpenStorageSettings.
        /// </summary>
        private void OnOpenSpacePageEvent()
        {
            if (this.OpenSpacePageEvent != null)
            {
                this.OpenSpacePageEvent(this, null);
            }
        }
    }
}
