/*
 * Starts the WPF application and picks its mode of operation from the command line. On startup it
 * builds the Autofac container, sets up crash reporting, logging and tracking, and then does one
 * of two things. In install, update or uninstall mode it hands control to an installation manager
 * and shuts down. In normal mode it runs the tray application: it checks for a single instance and
 * a pending silent update, shows the user wizard, the main window and the tray icon, the
 * shell-extension pipe, the update downloader, the quota checker and the sync processor. All
 * resolving properties read the static container, so RegistrationRoot has to run before any of
 * them is used. The close-application handler stops the workers and then shuts down.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using CommunicationDefinitions.Interfaces;
using JalneTia.ConfigWizard;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.ViewModels;
using HockeyApp;
using NLog;
using SharedCode;
using SharedCode.Interfaces;
using SmartDriveSync.Enums;
using SmartDriveSync.Interfaces;
using SmartDriveSync.Models;
using SmartDriveSync.Models.Settings;
using SmartDriveSync.ViewModels;
using JalneTia.Communication.RestFs;
using JalneTia.Communication.RestFs.Session;
using JalneTia.PcSync.CrossCutting.DependenciesConfiguration;
using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
using JalneTia.PcSync.Logic.ShellExtension;
using JalneTia.PcSync.Logic.ShellExtension.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Contracts.Json;
using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;
using JalneTia.PcSync.Logic.Utilities.Contracts.Registry;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Json;
using JalneTia.PcSync.Logic.Utilities.Logging;
using JalneTia.PcSync.Logic.Utilities.Processes;
using JalneTia.PcSync.Logic.Utilities.Registry;
using JalneTia.PcSync.Logic.Utilities.Setup;
using JalneTia.PcSync.Logic.Utilities.Time;
using Updater;
using UsageInfo;
using FileHttpClientListener = SmartDriveSync.Models.FileHttpClientListener;
using PersonalAgentContextService = JalneTia.Communication.RestFs.PersonalAgentContextService;

#endregion

namespace SmartDriveSync
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App
    {
        #region global fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static and null until RegistrationRoot builds it; every resolving property below
        /// dereferences it, including ApplicationExit.
        /// </summary>
        private static IContainer container;

        /// <summary>
        /// Set only by InitFromCommandLine, which defaults it to IsInstalled; ApplicationStartup
        /// switches on it to choose the start path.
        /// </summary>
        private InstallationState installationState;

        /// <summary>
        /// Chosen together with installationState from the command-line switch and passed to
        /// LoggingConfigurator.
        /// </summary>
        private LoggingMode loggingMode;

        /// <summary>
        /// Kept so HandleCloseApplicationEvent can stop it; set back to null after stopping.
        /// </summary>
        private Updater.SilentUpdateDownloader silentUpdateDownloader;

        /// <summary>
        /// Gets the tray icon from the main window in CreateMainWindowAndGetTrayIcon, so quota
        /// balloons only work after that step.
        /// </summary>
        private IBalloonViewModel balloonViewModel;

        /// <summary>
        /// Held in a field so the StartSync/StopSync subscriptions made in
        /// InitializeAndWireUserWizardController stay attached to one object.
        /// </summary>
        private IUserWizardController userWizardController;

        /// <summary>
        /// Created in ApplicationStartup before any start path runs; ConfigureInstallationManager
        /// and ExitIfInstanceAlreadyRunning both rely on it being non-null.
        /// </summary>
        private ISingleInstance singleInstance;

        #endregion


        #region private properties

        /// <summary>
        /// Assigned in CreateMainWindowAndGetTrayIcon; the settings, space-page and update-space
        /// calls use it and need normal-mode startup to have reached that step.
        /// </summary>
        private IMainWindowViewModel MainWindowViewModel { get; set; }

        /// <summary>
        /// Replaced on every ConfigureInstallationManager call; normal mode builds it with isUpdate
        /// true before the update view, the extended-features install and the context-menu wiring
        /// read it.
        /// </summary>
        private IInstallationManager InstallationManager { get; set; }

        /// <summary>
        /// Resolved again on each access; IApplication is registered as a single instance, so every
        /// access returns the same object.
        /// </summary>
        private static IApplication Application
        {
            get { return container.Resolve<IApplication>(); }
        }

        private static IBranding Branding
        {
            get { return container.Resolve<IBranding>(); }
        }

        private static IProgramConfiguration ProgramConfiguration
        {
            get { return container.Resolve<IProgramConfiguration>(); }
        }

        private static IUserConfiguration UserConfiguration
        {
            get { return container.Resolve<IUserConfiguration>(); }
        }

        /// <summary>
        /// Set only by ComposeSyncEngine when the shell-extension pipe is enabled, so it can stay
        /// null; the close handler checks for that.
        /// </summary>
        private static PipeServer PipeServer { get; set; }

        /// <summary>
        /// Created by StartQuotaCheckerThread; cleared in the close handler after unsubscribing and
        /// stopping.
        /// </summary>
        private static QuotaChecker QuotaChecker { get; set; }

        /// <summary>
        /// The same FileDownsyncListener singleton that is also registered as
        /// IFileDownsyncListener, so stopping it here stops that listener.
        /// </summary>
        private static IFileDownsyncController FileDownsyncController
        {
            get { return container.Resolve<IFileDownsyncController>(); }
        }

        private static ISyncProcessor SyncProcessor
        {
            get { return container.Resolve<ISyncProcessor>(); }
        }

        private static IContextMenuViewModel ContextMenuViewModel
        {
            get { return container.Resolve<IContextMenuViewModel>(); }
        }

        private static IByteUnitsFormatter ByteUnitsFormatter
        {
            get { return container.Resolve<IByteUnitsFormatter>(); }
        }

        #endregion


        #region private methods

        /// <summary>
        /// Builds the runner for the extra-components setup from branding and product metadata,
        /// with its own ProcessService and FileSystemService rather than container instances.
        /// </summary>
        private IExtraSetupRunner ConfigureExtraSetupRunner()
        {
            Logger.Info("+++");

            var brandName = Branding.GetBrandingValue<string>("Brand");
            var applicationVersion = Application.ProductVersion;
            var productName = Application.ProductName;

            var processService = new ProcessService();
            var fileSystemService = new FileSystemService();

            var extraComponentFactory = new ExtraComponentFactory(brandName, applicationVersion, productName);
            var extraSetup = new ExtraSetup(extraComponentFactory, processService);

            // The setup executable name comes from the branding value
            // "ExtraComponentsSetupExeName".
            var fileName = Branding.GetBrandingValue<string>("ExtraComponentsSetupExeName");
            var extraSetupRunner = new ExtraSetupRunner(processService, fileSystemService, extraSetup, fileName,
                                                        brandName, applicationVersion, productName);
            Logger.Info("---");
            return extraSetupRunner;
        }

        /// <summary>
        /// Wires SystemInstallation, the setup view-model factory and InstallationManager;
        /// singleInstance and the container must already exist because both are passed in.
        /// </summary>
        private void ConfigureInstallationManager(bool isUpdate)
        {
            Logger.Info("+++");

            var extraSetupRunner = ConfigureExtraSetupRunner();
            var processService = new ProcessService();
            var fileSystemService = new FileSystemService();
            var fileSystemHelper = new FileSystemHelper();

            // On an update, SystemInstallation gets null instead of the extra setup runner, while
            // InstallationManager below still gets the runner in both cases.
            var systemInstallation = new SystemInstallation(isUpdate, isUpdate ? null : extraSetupRunner, Application,
                Branding, ProgramConfiguration, processService, fileSystemService, singleInstance, fileSystemHelper);

            var dialogService = container.Resolve<IDialogService>();

            var trackingService = container.Resolve<ITrackingService>();
            // Each call creates a new WizardController for the setup view models.
            var setupViewModelFactory = new SetupViewModelFactory(systemInstallation, dialogService, ProgramConfiguration,
                Branding, UserConfiguration, new WizardController(), trackingService);

            InstallationManager = new InstallationManager(systemInstallation, dialogService, ProgramConfiguration, Application,
                Branding, singleInstance, setupViewModelFactory, new SetupSplashRemoveNotifier(), extraSetupRunner, trackingService, processService);

            Logger.Info("---");
        }

        /// <summary>
        /// Builds the container. Most registrations are single instances. SessionManager,
        /// JsonService, PersonalAgentContextService, BalancedStateAdapter, BalancedStateController
        /// and WinPathConverter have no SingleInstance, so each resolve creates a new object.
        /// </summary>
        private void RegistrationRoot()
        {
            var containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterType<BrandingContainer>().As<IBrandingContainer>().SingleInstance();
            // The active branding is taken from the branding container the first time IBranding is
            // resolved and is then reused as a singleton.
            containerBuilder.Register(context => context.Resolve<IBrandingContainer>().GetActiveBranding()).As<IBranding>
                ().SingleInstance();
            containerBuilder.RegisterType<ProgramConfiguration>().As<IProgramConfiguration>().SingleInstance();
            containerBuilder.RegisterType<UserConfiguration>().As<IUserConfiguration>().SingleInstance();
            containerBuilder.RegisterType<SystemApplication>().As<IApplication>().SingleInstance();
            containerBuilder.RegisterType<ExplorerTool>().As<IExplorerTool>().SingleInstance();
            containerBuilder.RegisterType<ProcessService>().As<IProcessService>().SingleInstance();
            containerBuilder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            containerBuilder.RegisterType<SyncFolderSelectionViewModel>().As<ISyncFolderSelectionViewModel>().SingleInstance();
            containerBuilder.RegisterType<UserDataViewModel>().As<IUserDataViewModel>().SingleInstance();
            containerBuilder.RegisterType<SpaceViewModel>().As<ISpaceViewModel>().SingleInstance();
            containerBuilder.RegisterType<MainWindowViewModel>().As<IMainWindowViewModel>().SingleInstance();
            containerBuilder.RegisterType<InfoViewModel>().As<IInfoViewModel>().SingleInstance();
            containerBuilder.RegisterType<SettingsViewModelFactory>().As<ISettingsViewModelFactory>().SingleInstance();
            containerBuilder.RegisterType<UserWizardController>().As<IUserWizardController>().SingleInstance();
            containerBuilder.RegisterType<BalloonViewModel>().As<IBalloonViewModel>().SingleInstance();
            // One registration exposes a single ContextMenuViewModel under five interfaces, so
            // components that take any of these listener interfaces all receive the same view
            // model.
            containerBuilder.RegisterType<ContextMenuViewModel>()
                .As<IContextMenuViewModel>()
                .As<ISyncProcessorStateListener>()
                .As<IClientScanStateListener>()
                .As<IServerScanStateListener>()
                .As<IFileProgressDisplayTextListener>()
                .SingleInstance();
            // The session manager reads UasUrl and the service id from ProgramConfiguration at
            // each resolve, because this registration has no SingleInstance.
            containerBuilder.Register(
                context =>
                    {
                        var programConfiguration = context.Resolve<IProgramConfiguration>();
                        return new SessionManager(programConfiguration.UasUrl, programConfiguration.UasSmartdriveServiceId);
                    }).As<ISessionManager>();
            containerBuilder.RegisterType<JsonService>().As<IJsonService>();
            // These are two separate registrations, each with SingleInstance, so
            // ICredentialsValidator and IQuotaProvider resolve to two distinct RestFsQuotaProvider
            // objects.
            containerBuilder.RegisterType<RestFsQuotaProvider>().As<ICredentialsValidator>().SingleInstance();
            containerBuilder.RegisterType<RestFsQuotaProvider>().As<IQuotaProvider>().SingleInstance();
            containerBuilder.Register(
                context =>
                    {
                        var programConfiguration = context.Resolve<IProgramConfiguration>();
                        return new PersonalAgentContextService(programConfiguration.UasUrl,
                                                               programConfiguration.UasServiceId,
                                                               programConfiguration.UserAgent,
                                                               programConfiguration.UserAgent);
                    }).As<IPersonalAgentContextService>();
            // Single instance, but built from a PersonalAgentContextService resolved at creation
            // time and the UserAgent value read at that moment.
            containerBuilder.Register(
                context =>
                new HashedAccountIdProvider(context.Resolve<IPersonalAgentContextService>(),
                                            context.Resolve<IJsonService>(),
                                            context.Resolve<IProgramConfiguration>().UserAgent)).As
                <IHashedAccountIdProvider>().SingleInstance();
            containerBuilder.RegisterType<TrackingSender>().As<ITrackingSender>().SingleInstance();
            // Supplies the constructor parameter with this exact name, 60 minutes, by name
            // matching.
            containerBuilder.RegisterType<UsageInfo.Tracking>().As<ITracking>().SingleInstance().WithParameter("errorTrackingCollectionIntervalInMinutes", 60);
            containerBuilder.RegisterType<TrackingService>().As<ITrackingService>().SingleInstance();
            containerBuilder.RegisterType<HockeyAppExceptionReporter>().As<IExceptionReporter>().SingleInstance();
            containerBuilder.RegisterType<TimeProvider>().As<ITimeProvider>().SingleInstance();
            containerBuilder.RegisterType<ByteUnitsFormatter>().As<IByteUnitsFormatter>().SingleInstance();
            containerBuilder.RegisterType<FileDownsyncListener>().As<IFileDownsyncListener>().As<IFileDownsyncController>().SingleInstance();
            containerBuilder.RegisterType<FileSystemNotifier>().As<IFileSystemNotifier>().SingleInstance();
            containerBuilder.RegisterType<FileTransferTracking>().As<IFileTransferTracking>().SingleInstance();
            containerBuilder.RegisterType<FileHttpClientListener>().As<IFileHttpClientListener>().SingleInstance();
            containerBuilder.RegisterType<FolderShareActionListener>().As<IFolderShareActionListener>().SingleInstance();
            containerBuilder.RegisterType<PipeServer>().SingleInstance();
            containerBuilder.RegisterType<ShellExtensionNotificationEventList>().As<IShellExtensionNotificationEventList>
                ().SingleInstance();
            containerBuilder.RegisterType<ShellExtensionNotifier>().As<IShellExtensionNotifier>().SingleInstance();
            containerBuilder.RegisterType<ShellExtensionResourceConverter>().As<IShellExtensionResourceConverter>
                ().SingleInstance();
            // SyncFolderPath is read only once, when ShellExtensionRequests is first resolved, and
            // the same object also serves IShellExtensionRequestsHelper.
            containerBuilder.Register(context =>
                                      {
                                          var programConfiguration = context.Resolve<IProgramConfiguration>();
                                          // Autofac supplies Func<string, WinPathConverter>
                                          // automatically from the WinPathConverter registration;
                                          // each call builds a new converter with the given
                                          // string.
                                          return new ShellExtensionRequests(context.Resolve<IFileSystemNotifier>(), context.Resolve<IShellExtensionNotifier>(),
                                                                            context.Resolve<IShellExtensionResourceConverter>(), context.Resolve<IFolderShareActionListener>(),
                                                                            context.Resolve<Func<string, WinPathConverter>>(),
                                                                            programConfiguration.SyncFolderPath);
                                      }).As<IShellExtensionRequests>().As<IShellExtensionRequestsHelper>().SingleInstance();
            containerBuilder.RegisterType<BalancedStateAdapter>().As<IBalancedStateListener>();
            containerBuilder.RegisterType<BalancedStateController>().As<IBalancedStateController>();
            containerBuilder.RegisterType<ShareOperationsConfigurator>().As<IShareOperationsConfigurator>().SingleInstance();
            containerBuilder.RegisterType<ClientScannerConfigurator>().As<IClientScannerConfigurator>
                ().SingleInstance();
            containerBuilder.RegisterType<ServerScannerConfigurator>().As<IServerScannerConfigurator>
                ().SingleInstance();
            containerBuilder.RegisterType<SyncWorkerConfigurator>().As<ISyncWorkerConfigurator>
                ().SingleInstance();
            containerBuilder.RegisterType<SyncProcessorErrorController>().As<ISyncProcessorErrorController>
                ().SingleInstance();
            containerBuilder.RegisterType<SyncProcessorSessionContext>().As<ISyncProcessorSessionContext>().SingleInstance();
            containerBuilder.RegisterType<SyncProcessorStateController>().As<ISyncProcessorStateController>().SingleInstance();
            containerBuilder.RegisterType<SyncProcessor>().As<ISyncProcessor>().SingleInstance();
            containerBuilder.RegisterType<WinPathConverter>();

            // Build must come before AddResources, which resolves IBranding from the container.
            container = containerBuilder.Build();

            AddResources();
        }

        /// <summary>
        /// Starts the named-pipe server only when ProgramConfiguration enables the shell-extension
        /// pipe; otherwise PipeServer stays null and shutdown skips it.
        /// </summary>
        private void ComposeSyncEngine()
        {
            if (ProgramConfiguration.IsShellExtensionPipeEnabled)
            {
                // The pipe name is a branding value, so each brand listens on its own name.
                var pipeName = Branding.GetBrandingValue<string>("PipeName");
                PipeServer = container.Resolve<PipeServer>();
                PipeServer.Start(pipeName);
            }
        }

        /// <summary>
        /// Puts the locators into the application resources under fixed keys;
        /// ResourceDictionary.Add throws on a duplicate key, so this must run once per process.
        /// </summary>
        private void AddResources()
        {
            Resources.Add("viewModelLocator", new ViewModelLocator(container));
            Resources.Add("styleLocator", new StyleLocator(container.Resolve<IBranding>()));
        }

        /// <summary>
        /// Startup order matters: the container first, then HockeyApp and tracking events, then the
        /// product-name check, then parsing the arguments, and logging only after that, because
        /// loggingMode comes from the arguments. Crash reporting and the first tracking event
        /// therefore run before logging is configured.
        /// </summary>
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            RegistrationRoot();
            InitializeHockeyApp();

            // must have an AssemblyProduct set
            if (string.IsNullOrEmpty(Application.ProductName))
            {
                // Startup stops here if the assembly has no product name, because the
                // single-instance name and the logging configuration use it.
                throw new InvalidOperationException("AssemblyProduct must not be empty!");
            }

            AppDomain.CurrentDomain.UnhandledException += HandleCurrentDomainUnhandledException;

            InitFromCommandLine(e.Args);

            LoggingConfigurator.Configure(Application.ProductName, Branding.GetBrandingValue<string>("Brand"),
                                          loggingMode);

            LogStartupInfo();
            // Must exist before any start path, since installation and instance checks use it.
            singleInstance = new SingleInstance();
            InitializeTracking();

            // Install, update and uninstall end in Current.Shutdown inside their methods. The
            // three run modes differ only in their flags: FirstRun forces the wizard and opens the
            // sync folder, Installed only opens the folder, and AutoStart does neither.
            switch (installationState)
            {
                default:
                    return; // we should not get anywhere

                case InstallationState.IsUpdating:
                    StartInstallation(true);
                    break; // we should not make it here

                case InstallationState.IsInstalling:
                    StartInstallation(false);
                    break; // we should not make it here

                case InstallationState.IsUninstalling:
                    StartDeInstallation();
                    break; // we should not make it here

                case InstallationState.IsFirstRun:
                    StartNormal(true, true);
                    return;

                case InstallationState.IsInstalled:
                    StartNormal(false, true);
                    return;

                case InstallationState.IsAutoStart:
                    StartNormal(false, false);
                    return;
            }
        }

        /// <summary>
        /// Builds the installation manager for this mode, runs Update or Install, and then requests
        /// application shutdown; the process does not go on into normal mode.
        /// </summary>
        private void StartInstallation(bool isUpdate)
        {
            Logger.Debug("+++");

            ConfigureInstallationManager(isUpdate);

            if (isUpdate)
            {
                InstallationManager.Update();
            }
            else
            {
                InstallationManager.Install();
            }

            Logger.Debug("shutting down after install/update ...");
            Current.Shutdown();
        }

        /// <summary>
        /// Uses isUpdate false, so SystemInstallation gets the extra setup runner before
        /// uninstalling, and then requests shutdown.
        /// </summary>
        private void StartDeInstallation()
        {
            Logger.Debug("+++");

            ConfigureInstallationManager(false);
            InstallationManager.UnInstall();

            Logger.Debug("shutting down after uninstalling ...");
            Current.Shutdown();

            Logger.Debug("--- (normal exit)");
        }

        /// <summary>
        /// The order is required. The instance and update checks can end the process before
        /// anything is shown. The balloon view model must exist before the main window hands it the
        /// tray icon, and the installation manager must exist before the update view, the extended
        /// features and the context-menu wiring use it. Sync starts through the same handler the
        /// menu uses, and the quota and account-id work run only after that.
        /// </summary>
        private void StartNormal(bool forceToStartUserWizard, bool openSyncFolder)
        {
            Logger.Debug("+++");

            ExitIfInstanceAlreadyRunning(openSyncFolder);
            ExitIfSilentUpdateInstallationRequired();
            StartUserWizardIfRequired(forceToStartUserWizard);
            CreateBalloonViewModel();
            CreateMainWindowAndGetTrayIcon();
            AddEventsForMainWindow();
            InitializeAndWireUserWizardController();
            // Normal mode configures the manager as for an update, so SystemInstallation gets no
            // extra setup runner here.
            ConfigureInstallationManager(true);
            ShowUpdateViewInAppStartup();
            ComposeSyncEngine();
            InstallExtendedFeaturesWithLimitForDisplayAndInNormalMode();
            SendStartupTrackingPixels();
            AddEventsForContextMenu();
            ConfigureAndStartSilentUpdateDownloaderThread();
            HandleStartSyncEvent(this, null);
            StartQuotaCheckerThread();
            UpdateHashedAccountId();
            UpdateSpaceViewModel();

            if (openSyncFolder)
            {
                OpenSyncFolder();
            }

            Logger.Debug("---");
        }

        /// <summary>
        /// Starts the ITracking singleton, whose error collection interval is set to 60 minutes in
        /// RegistrationRoot.
        /// </summary>
        private void InitializeTracking()
        {
            var tracking = container.Resolve<ITracking>();
            tracking.StartTracking();
        }

        /// <summary>
        /// From the menu the update guideline view is shown with false; at startup it is shown with
        /// true.
        /// </summary>
        private void HandleShowUpdateViewEvent(object sender, EventArgs eventArgs)
        {
            InstallationManager.ShowUpdateGuidelineView(false);
        }

        private void ShowUpdateViewInAppStartup()
        {
            InstallationManager.ShowUpdateGuidelineView(true);
        }

        private void HandleShowSettingsEvent(object sender, EventArgs eventArgs)
        {
            MainWindowViewModel.MainWindowToForeground();
        }

        private void HandleOpenSpacePageEvent(object sender, EventArgs eventArgs)
        {
            MainWindowViewModel.OpenSpacePage();
        }

        private void HandleOpenUserWizardEvent(object sender, EventArgs eventArgs)
        {
            var userDataViewModel = container.Resolve<IUserDataViewModel>();
            userDataViewModel.OpenWizard();
        }

        /// <summary>
        /// If another process already holds the first-instance slot for this product name, this
        /// process can still open the sync folder for the user. It then ends with exit code 0
        /// through Environment.Exit.
        /// </summary>
        private void ExitIfInstanceAlreadyRunning(bool openSyncFolder)
        {
            if (singleInstance.InitializeAsFirstInstance(Application.ProductName) == false)
            {
                Logger.Debug("cannot initialize as first instance");

                if (openSyncFolder)
                {
                    OpenSyncFolder();
                }

                Logger.Debug("--- exit because another instance is running");
                // we should fail silently on logout because this might be a hibernated application
                // start
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Builds update-folder handling for the running version and the configured package folder.
        /// If StartUpdateProcessIfRequired returns true, this process ends with code 0 before any
        /// window or tray icon exists.
        /// </summary>
        private void ExitIfSilentUpdateInstallationRequired()
        {
            var processService = new ProcessService();
            var fileSystemService = new FileSystemService();
            var version = new Version(Application.ProductVersion);
            var updateFolderOperations = new UpdateFolderOperations(version, fileSystemService, ProgramConfiguration.UpdatePackageFolderPath);
            var silentUpdateInstaller = new Updater.SilentUpdateInstaller(updateFolderOperations, processService);
            if (silentUpdateInstaller.StartUpdateProcessIfRequired())
            {
                // we should fail silently on logout because this might be a hibernated application
                // start
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// The wizard appears when forced by /firstrun or when the stored user name or password is
        /// null or empty. With both credentials set and no force, nothing is shown.
        /// </summary>
        private void StartUserWizardIfRequired(bool forceToStartUserWizard)
        {
            IDialogService dialogService = container.Resolve<IDialogService>();
            ITrackingService trackingService = container.Resolve<ITrackingService>();
            if (forceToStartUserWizard || string.IsNullOrEmpty(UserConfiguration.UserName) || string.IsNullOrEmpty(UserConfiguration.Password))
            {
                var credentialsValidator = container.Resolve<ICredentialsValidator>();
                var hashedAccountIdProvider = container.Resolve<IHashedAccountIdProvider>();
                
                var userWizardViewModel = new UserWizardViewModel(new WizardController(), Branding,
                                                                ProgramConfiguration,
                                                                UserConfiguration,
                                                                dialogService,
                                                                credentialsValidator, hashedAccountIdProvider, trackingService);

                dialogService.ShowPopupDialog(userWizardViewModel);
            }
        }

        private void OpenSyncFolder()
        {
            Logger.Debug("opening sync folder");
            var explorerTool = container.Resolve<IExplorerTool>();
            explorerTool.OpenSyncFolder();
        }

        /// <summary>
        /// Reports a startup tracking event whose label always contains "ns_type=hidden" and, if a
        /// verified shell-extension version exists, that version too.
        /// </summary>
        private void SendStartupTrackingPixels()
        {
            var brandName = Branding.GetBrandingValue<string>("Brand");
            var applicationVersion = Application.ProductVersion;
            var productName = Application.ProductName;

            var installHelper = new InstallHelper(new JsonService(), new ProcessService(), new FileSystemService(), productName, applicationVersion);
            var overlayIconHandlerRegistrationVerifier = new OverlayIconHandlerRegistrationVerifier(new RegistryService(), new ProcessService());
            
            // The deployment object is built here with fresh services, only to read the currently
            // installed and verified version.
            var shellExtensionVersion =
                new ShellExtensionDeployment(new RegistryService(), new ProcessService(),
                                             new FileSystemService(), installHelper, overlayIconHandlerRegistrationVerifier, brandName, applicationVersion,
                                             productName)
                    .GetVerifiedExistingVersion();

            var bereichslabels = "ns_type=hidden";
            // For example, a returned version 1.2.3 gives the label
            // "ns_type=hidden&shellextensionversion=1.2.3"; a null version leaves only
            // "ns_type=hidden".
            if (null != shellExtensionVersion)
            {
                // Append proposed ssext version ("shellextensionversion").
                // Note: This value is not updated intentially even in case that ssext is updated during silent sync client update.
                // But it will be updated when the ssext is installed in the next time.
                bereichslabels += "&shellextensionversion=" + shellExtensionVersion;
            }

            var trackingService = container.Resolve<ITrackingService>();
            trackingService.TrackEvent("event.startup", bereichslabels);
        }

        /// <summary>
        /// Subscribes to the context-menu events and sets the extended-features menu item from the
        /// installation state after the automatic install attempt in StartNormal.
        /// </summary>
        private void AddEventsForContextMenu()
        {
            ContextMenuViewModel.StartSyncEvent += HandleStartSyncEvent;
            ContextMenuViewModel.StopSyncEvent += HandleStopSyncEvent;
            ContextMenuViewModel.CloseApplicationEvent += HandleCloseApplicationEvent;
            ContextMenuViewModel.ShouldShowExtendedFeatureMenuItem = InstallationManager.IsExtendedFeaturesInstallationRequired();
            ContextMenuViewModel.InstallExtendedFeaturesEvent += HandleInstallExtendedFeaturesEvent;
            ContextMenuViewModel.ShowUpdateViewEvent += HandleShowUpdateViewEvent;
            ContextMenuViewModel.ShowSettingsEvent += HandleShowSettingsEvent;
            ContextMenuViewModel.OpenSpacePageEvent += HandleOpenSpacePageEvent;
            ContextMenuViewModel.OpenUserWizardEvent += HandleOpenUserWizardEvent;
        }

        private void CreateBalloonViewModel()
        {
            balloonViewModel = container.Resolve<IBalloonViewModel>();
        }

        /// <summary>
        /// Assigning MainWindow sets the application's main window; the tray icon defined in that
        /// window is given to the balloon view model for later tips.
        /// </summary>
        private void CreateMainWindowAndGetTrayIcon()
        {
            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            MainWindowViewModel = container.Resolve<IMainWindowViewModel>();
            balloonViewModel.TaskbarIcon = mainWindow.MyTrayIcon;
        }

        /// <summary>
        /// Routes the window's Closing event to the view model's CmdClose, so closing the window in
        /// the close handler also goes through that command.
        /// </summary>
        private void AddEventsForMainWindow()
        {
            if (MainWindow != null)
            {
                MainWindow.Closing += MainWindowViewModel.CmdClose;
            }
        }

        /// <summary>
        /// The wizard controller can start or stop sync through the same handlers as the context
        /// menu.
        /// </summary>
        private void InitializeAndWireUserWizardController()
        {
            userWizardController = container.Resolve<IUserWizardController>();
            userWizardController.StartSyncEvent += HandleStartSyncEvent;
            userWizardController.StopSyncEvent += HandleStopSyncEvent;
        }

        /// <summary>
        /// Builds the update pipeline: version info downloaded from a URL, the executable
        /// downloader with MD5 checks into the package folder, and the local version plus test id.
        /// The downloader then starts.
        /// </summary>
        private void ConfigureAndStartSilentUpdateDownloaderThread()
        {
            var fileDownloader = new FileDownloader(ProgramConfiguration.UserAgent);
            var jsonService = new JsonService();
            // Plain string concatenation, so the base URL has to end with a separator; for example
            // a base ending in "/updates/" plus a file name "update.json" gives
            // ".../updates/update.json".
            var silentUpdateUrl = ProgramConfiguration.UpdateBaseUrl + Branding.GetBrandingValue<string>("UpdateJsonFileName");
            var updateInfoDownloader = new UpdateInfoDownloader(fileDownloader, jsonService, silentUpdateUrl);
            var version = new Version(Application.ProductVersion);
            var fileSystemService = new FileSystemService();
            var updateFolderOperations = new UpdateFolderOperations(version, fileSystemService, ProgramConfiguration.UpdatePackageFolderPath);
            var updateExecutableDownloader = new UpdateExecutableDownloader(fileDownloader, new FileMd5Computer(),
                fileSystemService, updateFolderOperations, ProgramConfiguration.UpdateBaseUrl);
            var localUpdateInfo = new LocalUpdateInfo(version, ProgramConfiguration.UpdateTestId);

            silentUpdateDownloader = new Updater.SilentUpdateDownloader(new TimeProvider(), updateInfoDownloader, updateExecutableDownloader, localUpdateInfo, ProgramConfiguration);
            silentUpdateDownloader.Start();
        }

        /// <summary>
        /// The checker gets the quota provider singleton, its own PersonalAgentContextService and
        /// the UI dispatcher. It raises QuotaChanged, which shows a balloon.
        /// </summary>
        private void StartQuotaCheckerThread()
        {
            var storageProvider = container.Resolve<IQuotaProvider>();
            var personalAgent = new PersonalAgentContextService(ProgramConfiguration.UasUrl, ProgramConfiguration.UasServiceId,
                ProgramConfiguration.UserAgent, ProgramConfiguration.UserAgent);
            QuotaChecker = new QuotaChecker(ProgramConfiguration, UserConfiguration, storageProvider, personalAgent, Current.Dispatcher);
            QuotaChecker.QuotaChanged += HandleQuotaChangedEvent;
            QuotaChecker.Start();
        }

        private void UpdateSpaceViewModel()
        {
            MainWindowViewModel.UpdateSpaceTab();
        }

        /// <summary>
        /// Manual install from the menu: it tracks the start, installs with the display limit off,
        /// and refreshes whether the menu item is still needed before tracking the result.
        /// </summary>
        private void HandleInstallExtendedFeaturesEvent(object sender, EventArgs e)
        {
            var trackingService = container.Resolve<ITrackingService>();
            trackingService.TrackEvent("event.setup.manual.shellupdatestart", "ns_type=hidden");

            InstallExtendedFeaturesWithoutLimitForDisplay();
            ContextMenuViewModel.ShouldShowExtendedFeatureMenuItem = InstallationManager.IsExtendedFeaturesInstallationRequired();

            SendTrackingEventForShellExtInstallResult(true);
        }

        private void InstallExtendedFeaturesWithoutLimitForDisplay()
        {
            InstallationManager.InstallExtendedFeatures(false);
        }

        /// <summary>
        /// Installs automatically only when needed, with the display limit on, and tracks start and
        /// result; the ref-counting call runs in both cases.
        /// </summary>
        private void InstallExtendedFeaturesWithLimitForDisplayAndInNormalMode()
        {
            if (InstallationManager.IsExtendedFeaturesInstallationRequired())
            {
                var trackingService = container.Resolve<ITrackingService>();
                trackingService.TrackEvent("event.setup.automatic.shellupdatestart", "ns_type=hidden");

                InstallationManager.InstallExtendedFeatures(true);

                SendTrackingEventForShellExtInstallResult(false);
            }

            InstallationManager.AddRefCountingForExtendedFeatures();
        }

        /// <summary>
        /// Picks the result by checking again whether installation is still required. Still
        /// required means failed, otherwise ok, giving four events: manual or automatic, failed or
        /// ok.
        /// </summary>
        private void SendTrackingEventForShellExtInstallResult(bool manual)
        {
            string eventType;

            if (InstallationManager.IsExtendedFeaturesInstallationRequired())
            {
                eventType = manual ? "event.setup.manual.shellupdatefailed" : "event.setup.automatic.shellupdatefailed";
            }
            else
            {
                eventType = manual ? "event.setup.manual.shellupdateok" : "event.setup.automatic.shellupdateok";
            }

            var trackingService = container.Resolve<ITrackingService>();
            trackingService.TrackEvent(eventType, "ns_type=hidden");
        }

        /// <summary>
        /// Builds its own provider chain instead of the container's HashedAccountIdProvider
        /// singleton and lets the updater write to UserConfiguration.
        /// </summary>
        private void UpdateHashedAccountId()
        {
            var personalAgent = new PersonalAgentContextService(ProgramConfiguration.UasUrl, ProgramConfiguration.UasServiceId,
                ProgramConfiguration.UserAgent, ProgramConfiguration.UserAgent);
            var jsonService = new JsonService();
            var updater =
                new HashedAccountIdUpdater(
                    new HashedAccountIdProvider(personalAgent, jsonService, ProgramConfiguration.UserAgent),
                    UserConfiguration);

            updater.Update();
        }

        #endregion private methods


        #region event handlers

        /// <summary>
        /// Stops sync first: BlockStarting before Stop keeps a start event from restarting it while
        /// the other workers are torn down. Each optional worker is null-checked and cleared, so a
        /// second call skips what is already stopped.
        /// </summary>
        private void HandleCloseApplicationEvent(object sender, EventArgs e)
        {
            Logger.Info("+++");
            SyncProcessor.BlockStarting();
            SyncProcessor.Stop();

            if (QuotaChecker != null)
            {
                QuotaChecker.QuotaChanged -= HandleQuotaChangedEvent;
                QuotaChecker.Stop();
                QuotaChecker = null;
            }

            if (PipeServer != null)
            {
                PipeServer.Stop();
                PipeServer = null;
            }

            FileDownsyncController.Stop();

            if (MainWindow != null)
            {
                MainWindow.Close();
                MainWindow = null;
            }

            if (silentUpdateDownloader != null)
            {
                silentUpdateDownloader.Stop();
                silentUpdateDownloader = null;
            }

            // Polls every 100 ms on the calling thread until the processor reports Stopped, with
            // no upper bound, and only then requests shutdown.
            var timeProvider = new TimeProvider();
            while (SyncProcessor.State.RunState != RunState.Stopped)
            {
                timeProvider.SleepMilliseconds(100);
            }

            Current.Shutdown();
            Logger.Info("---");
        }

        /// <summary>
        /// Only logs; an AppDomain unhandled exception still ends the process after this handler.
        /// </summary>
        private void HandleCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("unhandled exception", (Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Resolves tracking from the container, so it depends on RegistrationRoot having run
        /// during startup.
        /// </summary>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            Logger.Debug("application is shutting down now.");
            container.Resolve<ITrackingService>().Exit();
            LogShutdownInfo();
        }

        /// <summary>
        /// Only logs; the session end is not cancelled.
        /// </summary>
        private void ApplicationSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            Logger.Debug("windows session requests to be shut down.");
        }

        private void HandleStopSyncEvent(object sender, EventArgs e)
        {
            Logger.Info("+++");
            SyncProcessor.Stop();
            Logger.Info("---");
        }

        private void HandleStartSyncEvent(object sender, EventArgs e)
        {
            Logger.Info("+++");
            SyncProcessor.Start();
            Logger.Info("---");
        }

        /// <summary>
        /// Fills the branding balloon text by replacing the literal "{Quota}" token with the
        /// formatted quota. For example, if Format returns "2 GB", then "You now have {Quota}"
        /// becomes "You now have 2 GB".
        /// </summary>
        private void HandleQuotaChangedEvent(object sender, QuotaChangedEventArgs e)
        {
            var applicationName = Branding.GetBrandingValue<string>("ApplicationName");
            var balloonMessage = Branding.GetBrandingValue<string>("BalloonQuotaChanged");
            var formattedByteSize = ByteUnitsFormatter.Format(e.Quota);
            balloonViewModel.ShowBalloonTip(applicationName,
                                            balloonMessage.Replace("{Quota}", formattedByteSize),
                                            Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info, null);
        }

        #endregion event handlers

        #region eventhandling

        /// <summary>
        /// Defaults to a normal installed run with program logging. Arguments are matched
        /// case-insensitively, unknown ones are ignored, and a later recognised switch overrides an
        /// earlier one: "/install /uninstall" ends as IsUninstalling with Uninstall logging.
        /// </summary>
        private void InitFromCommandLine(IEnumerable<string> args)
        {
            // to be shure:
            // command line parameters are only to be checked on startup of the first instance
            // if the app is starting from shellex or other instances
            // then we need the default installState

            installationState = InstallationState.IsInstalled;
            // the default is to use memory as logging target
            loggingMode = LoggingMode.Program;

            foreach (var argument in args)
            {
                if (argument.Equals("/install", StringComparison.OrdinalIgnoreCase))
                {
                    installationState = InstallationState.IsInstalling;
                    loggingMode = LoggingMode.Install;
                }
                else if (argument.Equals("/update", StringComparison.OrdinalIgnoreCase))
                {
                    installationState = InstallationState.IsUpdating;
                    loggingMode = LoggingMode.Install;
                }
                else if (argument.Equals("/uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    installationState = InstallationState.IsUninstalling;
                    loggingMode = LoggingMode.Uninstall;
                }

                // this parameter is used by shellex and installer to start the app programmatically 
                // so we know from where we are called and what to do
                else if (argument.Equals("/autostart", StringComparison.OrdinalIgnoreCase))
                {
                    installationState = InstallationState.IsAutoStart;
                    loggingMode = LoggingMode.Program;
                }

                // this parameter is used by shellex to start the app after first installation
                // so we open the user wizzard 
                else if (argument.Equals("/firstrun", StringComparison.OrdinalIgnoreCase))
                {
                    installationState = InstallationState.IsFirstRun;
                    loggingMode = LoggingMode.Program;
                }
            }
        }

        #endregion eventhandling

        #region logging

        /// <summary>
        /// Writes a banner plus the user, the installation state, the OS, runtime, culture, product
        /// metadata, run paths and user folder paths, all at Debug level.
        /// </summary>
        private void LogStartupInfo()
        {
            Logger.Debug(string.Empty);
            Logger.Debug("======================================================================");
            Logger.Debug("====================   Application started   =========================");
            Logger.Debug("======================================================================");
            Logger.Debug("user:         " + Environment.UserDomainName + "\\" + Environment.UserName);
            Logger.Debug("inst state:   " + installationState);
            Logger.Debug("------------------------------------------------------------");
            Logger.Debug("OS:           " + Environment.OSVersion);
            Logger.Debug("OS ver:       " + Environment.OSVersion.Version);
            Logger.Debug("Is64BitOS:    " + Environment.Is64BitOperatingSystem);
            Logger.Debug(".NET CLR:     " + RuntimeEnvironment.GetSystemVersion());
            Logger.Debug("------------------------------------------------------------");
            Logger.Debug("Culture:      " + CultureInfo.CurrentCulture);
            Logger.Debug("UI Culture:   " + CultureInfo.CurrentUICulture);
            Logger.Debug("OS Culture:   " + CultureInfo.InstalledUICulture);
            Logger.Debug("------------------------------------------------------------");
            Logger.Debug("Product:      " + Application.ProductName);
            Logger.Debug("Copyright:    " + Application.Copyright);
            Logger.Debug("Company:      " + Application.CompanyName);
            Logger.Debug("Title:        " + Application.LongName);
            Logger.Debug("Description:  " + Application.Description);
            Logger.Debug("Version:      " + Application.ProductVersion);
            Logger.Debug("------------------------------------------------------------");
            Logger.Debug("running exe name:                " + Application.RunningExeName);
            Logger.Debug("running dir path:                " + Application.RunningDirPath);
            Logger.Debug("proposed installed dir path:     " + Application.ProposedInstalledDirPath);
            Logger.Debug("proposed installed exe path:     " + Application.ProposedInstalledExePath);
            Logger.Debug("IsRunningAsInstalled:            " + Application.IsRunningAsInstalled);
            Logger.Debug("IsRunningFromSetupDir:           " + Application.IsRunningFromSetupDir);
            Logger.Debug("------------------------------------------------------------");

            var fileSystemHelper = new FileSystemHelper();
            Logger.Debug("user dir:                        " + fileSystemHelper.GetUserDirectoryPath());
            Logger.Debug("user desktop dir:                " + fileSystemHelper.GetUserDesktopDirectoryPath());
            Logger.Debug("user documents dir:              " + fileSystemHelper.GetUserDocumentsDirectoryPath());
            Logger.Debug("user links dir:                  " + fileSystemHelper.GetUserLinksDirectoryPath());
            Logger.Debug("user local application data dir: " +
                         fileSystemHelper.GetUserLocalApplicationDataDirectoryPath());
            Logger.Debug("user startmenu programs dir:     " + fileSystemHelper.GetUserStartmenuProgramsDirectoryPath());
            Logger.Debug("------------------------------------------------------------");
        }

        /// <summary>
        /// Closing banner, written from ApplicationExit after tracking has exited.
        /// </summary>
        private void LogShutdownInfo()
        {
            Logger.Debug("======================================================================");
            Logger.Debug("====================   Application ended   ===========================");
            Logger.Debug("======================================================================");
            Logger.Debug(string.Empty);
        }

        #endregion
        #region HockeyApp

        /// <summary>
        /// When error reporting is enabled, it configures HockeyApp with a stable contact id and an
        /// exception-description loader, then uploads stored crashes in the background. The on/off
        /// tracking event is sent in either case.
        /// </summary>
        private void InitializeHockeyApp()
        {
            if (ProgramConfiguration.SendErrorReport)
            {
                var exceptionDescriptionLoader = new HockeyAppExceptionDescriptionLoader();
                HockeyClient.Current.Configure(
                    ProgramConfiguration.HockeyAppId).SetContactInfo(GetHockeyAppUniqueId(), string.Empty)
                    .SetExceptionDescriptionLoader(exceptionDescriptionLoader.GetExceptionDescription);

                // StartNew with an async lambda returns once the first await is reached, so
                // startup does not wait for the upload; failures inside are sent to
                // IExceptionReporter.
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await HockeyClient.Current.SendCrashesAsync(true);
                    }
                    catch (Exception exception)
                    {
                        container.Resolve<IExceptionReporter>().ReportException(exception);
                    }
                });
            }

            var eventType = ProgramConfiguration.SendErrorReport ? "event.startup.errorreporting.on" : "event.startup.errorreporting.off";
            var trackingService = container.Resolve<ITrackingService>();
            trackingService.TrackEvent(eventType, "ns_type=hidden");
        }

        /// <summary>
        /// Uses the stored id if it is present; otherwise it creates a new GUID and stores it in
        /// ProgramConfiguration, so later calls in this run return the same value.
        /// </summary>
        private string GetHockeyAppUniqueId()
        {
            var hockeyAppUniqueId = ProgramConfiguration.HockeyAppUniqueId;
            if (string.IsNullOrEmpty(hockeyAppUniqueId))
            {
                hockeyAppUniqueId = Guid.NewGuid().ToString();
                ProgramConfiguration.HockeyAppUniqueId = hockeyAppUniqueId;
            }

            return hockeyAppUniqueId;
        }

        #endregion
    }
}
