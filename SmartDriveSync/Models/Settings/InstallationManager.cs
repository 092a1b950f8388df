/*
 * Runs the setup program's interactive install, silent update and uninstall flows, and the later
 * optional extended-features and update-guideline steps. Install and Update share a gate. First
 * they abort when the installed product is newer than this one. Then they wait until no other
 * instance holds the product's single-instance lock: Install asks the user, while Update polls
 * silently. Both then hand the real work to the injected installation object and call CleanUp on
 * every return path. Two stored configuration values are read and written here so later calls can
 * decide whether to show their dialogs again: the update-view version read, and the
 * shell-extension guideline display count.
 */
using NLog;
using SharedCode.Interfaces;
using SmartDriveSync.Interfaces;
using JalneTia.ConfigWizard;
using System;
using System.Windows;
using System.Windows.Threading;
using Logger = NLog.Logger;
using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;
using JalneTia.PcSync.Logic.Utilities.Setup;

namespace SmartDriveSync.Models.Settings
{
    public class InstallationManager: IInstallationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IInstall systemInstallation;
        private readonly IDialogService dialogService;
        private readonly IProgramConfiguration programConfiguration;
        private readonly IApplication application;
        private readonly ISingleInstance singleInstance;
        private readonly IBranding branding;
        private readonly ISetupViewModelFactory setupViewModelFactory;
        private readonly ISetupSplashRemoveNotifier setupSplashRemoveNotifier;
        private readonly IExtraSetupRunner extraSetupRunner;
        private readonly ITrackingService trackingService;
        private readonly IProcessService processService;

        /// <summary>
        /// All eleven dependencies are required. The checks run in parameter order and throw
        /// ArgumentNullException naming the first null argument, before any field is assigned.
        /// </summary>
        public InstallationManager(IInstall systemInstallation,
            IDialogService dialogService,
            IProgramConfiguration programConfiguration,
            IApplication application,
            IBranding branding,
            ISingleInstance singleInstance,
            ISetupViewModelFactory setupViewModelFactory,
            ISetupSplashRemoveNotifier setupSplashRemoveNotifier,
            IExtraSetupRunner extraSetupRunner,
            ITrackingService trackingService,
            IProcessService processService)
        {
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
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }
            if (singleInstance == null)
            {
                throw new ArgumentNullException("singleInstance");
            }
            if (setupViewModelFactory == null)
            {
                throw new ArgumentNullException("setupViewModelFactory");
            }
            if (setupSplashRemoveNotifier == null)
            {
                throw new ArgumentNullException("setupSplashRemoveNotifier");
            }
            if (extraSetupRunner == null)
            {
                throw new ArgumentNullException("extraSetupRunner");
            }
            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }
            if (processService == null)
            {
                throw new ArgumentNullException("processService");
            }

            this.systemInstallation = systemInstallation;
            this.dialogService = dialogService;
            this.programConfiguration = programConfiguration;
            this.application = application;
            this.branding = branding;
            this.singleInstance = singleInstance;
            this.setupViewModelFactory = setupViewModelFactory;
            this.setupSplashRemoveNotifier = setupSplashRemoveNotifier;
            this.extraSetupRunner = extraSetupRunner;
            this.trackingService = trackingService;
            this.processService = processService;
        }

        /// <summary>
        /// Whether anything is installed depends on the install wizard's popup result. Post-install
        /// steps and the app start run only when that result is true.
        /// </summary>
        public void Install()
        {
            Logger.Debug("+++");
            setupSplashRemoveNotifier.Notify(application.ProductName);
            // For example, an installed "2.1" with this setup at "2.0" gives true, so the user
            // sees the newer-version dialog and setup stops. A missing or unparsable installed
            // version gives false, and setup continues.
            if (programConfiguration.IsInstalledProductFound && IsInstallingAppOlderThanInstalledApp())
            {
                Logger.Debug("newer version already installed - aborting");
                dialogService.ShowPopupDialog(setupViewModelFactory.GetNewerVersionInstalledViewModel());
                systemInstallation.CleanUp();
                Logger.Debug("--- (newer version already installed)");
                return;
            }

            // Passing false lets the user quit while the app is still running. A true result means
            // they chose to quit.
            if (LoopUntillInstancesDie(false))
            {
                systemInstallation.CleanUp();
                Logger.Debug("--- (user exit)");
                return;
            }

            // This popup shows only when upgrading from a version below 1.5 and branded what's-new
            // text exists.
            if (IsWhatsNewWindowRequired())
            {
                dialogService.ShowPopupDialog(setupViewModelFactory.GetWhatsNewViewModel());
            }

            // A true result runs post-install, marks the current update view as read so a limited
            // ShowUpdateGuidelineView call skips it, and starts the app. A false result skips all
            // three.
            if (dialogService.ShowPopupDialog(setupViewModelFactory.GetInstallWizardViewModel()))
            {
                systemInstallation.PostInstall();
                SetVersionForUpdateView();
                systemInstallation.StartApplication();
            }

            // Reached after both wizard outcomes.
            systemInstallation.CleanUp();

            Logger.Debug("--- (normal exit)");
        }

        /// <summary>
        /// Non-interactive variant: there is no newer-version popup and no prompt while the app
        /// runs, and progress reports are discarded.
        /// </summary>
        public void Update()
        {
            Logger.Debug("+++");
            setupSplashRemoveNotifier.Notify(application.ProductName);
            if (programConfiguration.IsInstalledProductFound && IsInstallingAppOlderThanInstalledApp())
            {
                Logger.Debug("newer version already installed - aborting");
                systemInstallation.CleanUp();
                Logger.Debug("--- (newer version already installed)");
                return;
            }

            // With true, the loop never returns true. It keeps retrying, with a two-second pause
            // when a WPF application exists, until the running instance is gone.
            if (LoopUntillInstancesDie(true))
            {
                systemInstallation.CleanUp();
                Logger.Debug("--- (user exit)");
                return;
            }
            
            // A failed install is only logged, and PostInstall, StartApplication and CleanUp still
            // run. Unlike Install, this path does not mark the update view version as read.
            try
            {
                systemInstallation.Install(new NullInstallationProgress());
            }
            catch (Exception e)
            {
                Logger.Debug("error in installation.Install(null)", e);
            }

            systemInstallation.PostInstall();
            systemInstallation.StartApplication();
            systemInstallation.CleanUp();

            Logger.Debug("--- (normal exit)");
        }

        /// <summary>
        /// Asks for confirmation using branded texts, waits for running instances, uninstalls, then
        /// reports completion.
        /// </summary>
        public void UnInstall()
        {
            Logger.Debug("+++");

            // Any result other than OK cancels before anything is changed.
            if (MessageBoxResult.OK != dialogService.ShowMessageBox(branding.GetBrandingValue<string>("UninstallText"), 
                branding.GetBrandingValue<string>("UninstallWarning"),
                MessageBoxButton.OKCancel))
            {
                Logger.Debug("--- uninstall cancelled by user");
                return;
            }

            // Same wait as LoopUntillInstancesDie with isSilent false, except that choosing to
            // quit ends the whole process with exit code 1 instead of returning.
            while (!singleInstance.InitializeAsFirstInstance(application.ProductName))
            {
                singleInstance.Cleanup();
                if (dialogService.ShowPopupDialog(setupViewModelFactory.GetQuitSetupDueToRunningAppViewModel()))
                {
                    Logger.Debug("--- uninstall cancelled by user");
                    System.Environment.Exit(1);
                }
                    
                if (Application.Current != null)
                {
                    // this line is needed to give hockeyapp the chance to show dialogs on closeing after crash
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (System.Threading.ThreadStart)(() => { }));
                    System.Threading.Thread.Sleep(2000);
                }
            }
            // Uninstall starts only after the process named by the installed exe has ended.
            singleInstance.WaitForOtherInstanceToTerminate(programConfiguration.FoundInstalledProductExeName);

            systemInstallation.Uninstall();

            dialogService.ShowMessageBox(branding.GetBrandingValue<string>("UninstallDoneText"),
                branding.GetBrandingValue<string>("UninstallDoneWarning"),
                MessageBoxButton.OK);

            Logger.Debug("--- (normal exit)");
        }

        /// <summary>
        /// Checks run in this order. If nothing is required, it returns. A setup that needs no
        /// elevation runs in place. Otherwise only the shell-extension case goes on, so any other
        /// required installation that needs elevation is not run here.
        /// </summary>
        public void InstallExtendedFeatures(bool limitGuidelineDisplay)
        {
            if (!extraSetupRunner.IsInstallationRequired())
            {
                return;
            }

            if (extraSetupRunner.DoesNotRequireElevation())
            {
                extraSetupRunner.Run(ExtraSetupMode.Install);
                return;
            }

            if (extraSetupRunner.IsInstallationRequiredForShellExt())
            {
                // With limitGuidelineDisplay true, the pre-UAC dialog and the elevated run happen
                // only while the display count is below the maximum. For example, count 2 and
                // maximum 3 shows the dialog and stores 3; later limited calls then skip both the
                // dialog and the elevated install.
                bool showDialog = ShouldShowShellExtGuidelineDialog();
                if (!limitGuidelineDisplay || showDialog)
                {
                    dialogService.ShowPopupDialog(setupViewModelFactory.GetBeforeUacViewModel());
                    // The count is stored before the elevated run starts.
                    programConfiguration.ShellExtGuidelineDisplayCount = programConfiguration.ShellExtGuidelineDisplayCount + 1;
                    extraSetupRunner.RunElevated(ExtraSetupMode.Install);
                }
            }
        }

        /// <summary>
        /// Runs the extra setup in Program mode directly, with none of the requirement or elevation
        /// checks used by InstallExtendedFeatures.
        /// </summary>
        public void AddRefCountingForExtendedFeatures()
        {
            extraSetupRunner.Run(ExtraSetupMode.Program);
        }

        public bool IsExtendedFeaturesInstallationRequired()
        {
            return extraSetupRunner.IsInstallationRequiredForShellExt();
        }

        public void ShowUpdateGuidelineView(bool withLimit)
        {
            Logger.Debug("+++");
            // With the limit (at start) the view shows until the user has read this version of
            // it; without (from the menu) it always shows.
            if (!withLimit || programConfiguration.UpdateViewVersionReadByUser < programConfiguration.CurrentUpdateViewVersion)
            {
                // For example, read version 2 and current version 3 shows the view, then stores 3,
                // so the next limited call skips it.
                dialogService.ShowPopupDialog(setupViewModelFactory.GetUpdateInfoViewModel());
                SetVersionForUpdateView();
            }

            Logger.Debug("--- (normal exit)");
        }

        /// <summary>
        /// True while the stored display count is below the configured maximum.
        /// </summary>
        private bool ShouldShowShellExtGuidelineDialog()
        {
            if (programConfiguration.ShellExtGuidelineDisplayCount < programConfiguration.ShellExtGuidelineDisplayMaximum)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether Install shows the what's-new popup. Every failure answers false.
        /// </summary>
        private bool IsWhatsNewWindowRequired()
        {
            Logger.Info("+++");
            if (!programConfiguration.IsInstalledProductFound)
            {
                Logger.Info("--- (is not update)");
                return false;
            }

            if (string.IsNullOrEmpty(branding.GetBrandingValue<string>("WhatsNewText")))
            {
                Logger.Info("--- (no whats new text)");
                return false;
            }

            bool result;
            try
            {
                string installedProductVersion = programConfiguration.FoundInstalledProductVersion;
                // An empty stored version counts as unknown and gives false. A null version throws
                // on Length, and the catch below turns that into false.
                if (installedProductVersion.Length == 0)
                {
                    Logger.Info("--- (via workaround)");
                    return false;
                }

                Version installedVersion = new Version(installedProductVersion);
                Version minRequiredVersion = new Version("1.5");
                // For example, installed "1.4" is below "1.5", giving true; "1.5" or "2.0" gives
                // false.
                result = (installedVersion.CompareTo(minRequiredVersion) < 0);
            }
            catch (Exception e)
            {
                Logger.Debug("exception: ", e);
                result = false;
            }

            Logger.Info("--- (normal exit)");
            return result;
        }

        /// <summary>
        /// Compares this setup's ProductVersion with the installed version found in configuration.
        /// Every failure path answers false, so setup proceeds.
        /// </summary>
        private bool IsInstallingAppOlderThanInstalledApp()
        {
            Logger.Info("+++");
            try
            {
                string installedProductVersion = programConfiguration.FoundInstalledProductVersion;
                if (installedProductVersion.Length == 0)
                {
                    Logger.Info("--- (via workaround)");
                    return false;
                }

                // The Version constructor throws on malformed text, which lands in the catch. For
                // example, installed "2.1" against application "2.0" returns true.
                var installedVersion = new Version(installedProductVersion);
                var applicationVersion = new Version(application.ProductVersion);
                Logger.Info("--- (normal exit)");
                return (applicationVersion.CompareTo(installedVersion) < 0);
            }
            catch (Exception e)
            {
                Logger.Debug("exception: ", e);
                return false;
            }
        }

        /// <summary>
        /// Copies the current update guideline version into the read marker, which
        /// ShowUpdateGuidelineView's limit check compares against.
        /// </summary>
        private void SetVersionForUpdateView()
        {
            programConfiguration.UpdateViewVersionReadByUser = programConfiguration.CurrentUpdateViewVersion;
        }

        /// <summary>
        /// Returns true only when the user chose to quit in non-silent mode. It returns false once
        /// this process holds the single-instance lock and the installed exe has exited.
        /// </summary>
        private bool LoopUntillInstancesDie(bool isSilent)
        {
            while (!singleInstance.InitializeAsFirstInstance(application.ProductName))
            {
                singleInstance.Cleanup();

                if (!isSilent)
                {
                    if (dialogService.ShowPopupDialog(setupViewModelFactory.GetQuitSetupDueToRunningAppViewModel()))
                    {
                        Logger.Debug("program still running - aborting due to user input");
                        return true;
                    }
                }
                
                // Without a current WPF application, the next attempt follows at once, with no
                // two-second pause.
                if (Application.Current != null)
                {
                    // this line is needed to give hockeyapp the chance to show dialogs on closeing after crash
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (System.Threading.ThreadStart)(() => { }));
                    System.Threading.Thread.Sleep(2000);
                }
            }
            // The lock is held by now, but this still waits for the process named by the installed
            // exe to end before returning false.
            singleInstance.WaitForOtherInstanceToTerminate(programConfiguration.FoundInstalledProductExeName);
            return false;
        }
    }
}
