namespace Tests.WholeSync
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using CommunicationDefinitions.Interfaces;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration;
    using JalneTia.PcSync.Logic.ShellExtension;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Core;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
    using JalneTia.PcSync.Logic.Utilities.Time;
    using SharedCode;
    using SharedCode.Interfaces;
    using Tests.RestFs;
    using Tests.ServerAccess;
    using Xunit;

    /// <summary>
    /// The sync engine put together as App.xaml.cs (024) registers it: SyncProcessor with its state
    /// controller, session context and error controller, the four configurators, a
    /// BalancedStateController per session, and ShellExtensionRequests as the shell extension's
    /// helper, in front of the stand-in server (ServerAccessSetup: the account with its storage,
    /// and a second session that plays another device of the same user) and a sync folder the
    /// test makes. In place of 024's classes (not in the build yet, and WPF or Windows) it hands in:
    /// the settings ProgramConfiguration and UserConfiguration would give (they read known folders
    /// through shell32 and the Windows identity), from the branding, with the addresses pointed at
    /// the stand-in as the Debug_ registry values do; recorders for the tray's listeners, the
    /// Explorer notices (FileSystemNotifier calls shell32's SHChangeNotify), the crash reporter
    /// and tracking; and for the quota call, which only makes sure the account's storage exists,
    /// a recorder, since ServerAccessSetup has created the storage as RestFsQuotaProvider does.
    /// WinPathConverter takes only drive-letter paths, as Explorer gives them, and Mono has no
    /// drives: the sync folder lies in a folder named "C:" that stands for drive C:, ExplorerPath
    /// spells a path from there (with "/", which WinPathConverter takes too and Mono maps after a
    /// drive letter, where it leaves "\" alone), and AsDriveC moves the working directory beside
    /// that folder, so that such a path also reaches the disk. The transfer folder's name differs
    /// from ServerAccessSetup's by more than case: MONO_IOMAP=all would make them one folder.
    /// </summary>
    internal sealed class SyncedAccount : IDisposable, IProgramConfiguration, IUserConfiguration, ISyncProcessorStateListener,
        IClientScanStateListener, IServerScanStateListener, IFileHttpClientListener, IFileDownsyncListener, IQuotaProvider,
        IExceptionReporter, IFileSystemNotifier, IShellExtensionNotifier, IShellExtensionResourceConverter, IFolderShareActionListener
    {
        private readonly List<SyncProcessorState> states = new List<SyncProcessorState>();
        private readonly string productVersion = "1.8.0.0";
        private readonly IBranding branding = new BrandingContainer().GetActiveBranding();

        internal SyncedAccount()
        {
            this.SyncFolderPath = Path.Combine(this.Server.StandIn.Folder, "C:", this.branding.GetBrandingValue<string>("DefaultSyncDirName"));
            this.UserDataFolderPath = Path.Combine(this.Server.StandIn.Folder, "UserData") + @"\";
            this.SyncFileTransferDirPath = Path.Combine(this.Server.StandIn.Folder, "SyncTransfer") + @"\";
            Directory.CreateDirectory(this.SyncFolderPath);
            var time = new TimeProvider();
            var stateController = new SyncProcessorStateController(this);
            var sessionContext = new SyncProcessorSessionContext(stateController, this, this, new SessionManager(this.UasUrl, this.UasSmartdriveServiceId), this, this.Tracking);
            var errorController = new SyncProcessorErrorController(stateController, sessionContext, this, this.Tracking);
            this.Shell = new ShellExtensionRequests(this, this, this, this, path => new WinPathConverter(path), this.ExplorerPath(string.Empty));
            this.Processor = new SyncProcessor(
                stateController,
                sessionContext,
                () => new BalancedStateController(new BalancedStateAdapter(stateController)),
                time,
                new ClientScannerConfigurator(this, time, errorController, this),
                new ServerScannerConfigurator(this, this, this.Tracking, time, errorController, this),
                new SyncWorkerConfigurator(this, this, this.Tracking, time, this.Shell, errorController, new ShareOperationsConfigurator(this, this, this.Tracking), this, this));
        }

        internal ServerAccessSetup Server { get; } = new ServerAccessSetup();

        internal RecordingTracking Tracking { get; } = new RecordingTracking();

        internal SyncProcessor Processor { get; }

        internal ShellExtensionRequests Shell { get; }

        internal List<string> ExplorerNotices { get; } = new List<string>();

        internal List<FolderShareActionResult> ShareResults { get; } = new List<FolderShareActionResult>();

        internal List<Exception> Reported { get; } = new List<Exception>();

        internal List<RunState> RunStates
        {
            get
            {
                lock (this.states)
                {
                    return this.states.Select(state => state.RunState).ToList();
                }
            }
        }

        /// <summary>
        /// Starts the engine and waits until a session has synced both sides and says so
        /// (balanced).
        /// </summary>
        internal void Start()
        {
            int from = this.RunStates.Count;
            this.Processor.Start();
            WaitFor(() =>
            {
                lock (this.states)
                {
                    var session = this.states.Skip(from).SkipWhile(state => state.IsBalanced || state.RunState != RunState.Started);
                    return session.Any(state => state.IsBalanced && state.RunState == RunState.Started);
                }
            });
        }

        internal void Stop()
        {
            this.Processor.Stop();
            WaitFor(() => this.Processor.State.RunState == RunState.Stopped);
        }

        /// <summary>
        /// Every folder ("name/") and file ("name=content") below the folder, by their paths
        /// with "/".
        /// </summary>
        internal static string[] Tree(string folder)
        {
            return Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories)
                .Select(path => path.Substring(folder.Length + 1).Replace('\\', '/') + (Directory.Exists(path) ? "/" : "=" + File.ReadAllText(path)))
                .OrderBy(entry => entry, StringComparer.Ordinal)
                .ToArray();
        }

        internal string LocalPath(string relativePath)
        {
            return Path.Combine(this.SyncFolderPath, relativePath);
        }

        internal void WriteLocal(string relativePath, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.LocalPath(relativePath)));
            File.WriteAllText(this.LocalPath(relativePath), content);
        }

        /// <summary>
        /// The path as Explorer gives it, from drive C:.
        /// </summary>
        internal string ExplorerPath(string relativePath)
        {
            return ("C:/" + Path.GetFileName(this.SyncFolderPath) + "/" + relativePath).TrimEnd('/');
        }

        /// <summary>
        /// Runs the action with the folder "C:" as drive C: (the working directory moved to the
        /// folder that holds it).
        /// </summary>
        internal void AsDriveC(Action action)
        {
            string workingDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = this.Server.StandIn.Folder;
            try
            {
                action();
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
            }
        }

        /// <summary>
        /// Stores the user's choice not to sync these top-level server folders, as the wizard's
        /// selective-sync page does.
        /// </summary>
        internal void Exclude(params string[] folderNames)
        {
            var root = new ExclusionDirNode(string.Empty);
            foreach (string name in folderNames)
            {
                root.AddChild(new ExclusionDirNode(name));
            }

            Directory.CreateDirectory(this.UserDataFolderPath);
            ExclusionTreeSerializer.WriteToMetaData(new MetaDataStoreJson(this.UserDataFolderPath), root);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(50);
            }

            Assert.True(condition(), "timed out");
        }

        public void Dispose()
        {
            if (this.Processor.State.RunState != RunState.Stopped)
            {
                this.Stop();
            }

            // Lets the state controller's worker end, as the program's close does.
            this.Processor.BlockStarting();
            this.Server.Dispose();
        }

        public string UasUrl => this.Server.StandIn.UasUrl;
        public string UasServiceId => this.branding.GetBrandingValue<string>("UasServiceId");
        public string UasSmartdriveServiceId => this.branding.GetBrandingValue<string>("UasSmartdriveServiceId");
        public string RestFsApiKey => this.branding.GetBrandingValue<string>("RestFsApiKey");
        public string RestFsApiUri => this.Server.StandIn.Server.BaseUri;
        public string RestFsXuiAppHeader => this.branding.GetBrandingValue<string>("RestFsXuiAppHeaderPrefix") + "/" + this.productVersion;
        public string RestFsShareUriFormat => this.branding.GetBrandingValue<string>("RestFsShareUriFormat");
        public string UserAgent => this.branding.GetBrandingValue<string>("UserAgentPrefix") + "/" + this.productVersion;
        public string SyncFolderPath { get; }
        public string UserDataFolderPath { get; }
        public string SyncFileTransferDirPath { get; }
        public int TrafficControlBaseIntervalMillis => 200;
        public int TrafficControlMaximumStep => 8;
        public string UserName { get; set; } = StandIn.UserName;
        public string Password { get; set; } = StandIn.Password;
        public ulong LastQuota { get; set; }
        public string HashedUasAccountId { get; set; }

        public string UpdatePackageFolderPath => throw new NotSupportedException();
        public int UpdateCheckInterval => throw new NotSupportedException();
        public string UpdateBaseUrl => throw new NotSupportedException();
        public string TrackingUrl => throw new NotSupportedException();
        public bool IsSetSysTrayIconEnabled => throw new NotSupportedException();
        public bool IsShellExtensionPipeEnabled => throw new NotSupportedException();
        public bool IsInstalledProductFound => throw new NotSupportedException();
        public string FoundInstalledProductVersion => throw new NotSupportedException();
        public string FoundInstalledProductExeName => throw new NotSupportedException();
        public bool AutoStart { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int RolloutId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayCount { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayMaximum => throw new NotSupportedException();
        public int CurrentUpdateViewVersion => throw new NotSupportedException();
        public int UpdateViewVersionReadByUser { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public double? UpdateTestId => throw new NotSupportedException();
        public string HockeyAppId => throw new NotSupportedException();
        public string HockeyAppUniqueId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool SendErrorReport { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public void DeleteEntries() => throw new NotSupportedException();
        public void CreateEntries() => throw new NotSupportedException();

        public void SyncProcessorStateChanged(SyncProcessorState newState)
        {
            lock (this.states)
            {
                this.states.Add(newState);
            }
        }

        public IQuotaInformation GetQuotaInformation(string userName, string password) => null;

        public void ReportException(Exception ex) => this.Reported.Add(ex);

        public void NotifyChange(string path)
        {
            lock (this.ExplorerNotices)
            {
                this.ExplorerNotices.Add(path);
            }
        }

        public void NotifyChangeRecursive(string path) => this.NotifyChange(path + " (recursive)");

        public void NotifyRefreshDirectoryList() => this.NotifyChange("directory list");

        public IContextMenuItem GetContextMenuItem(ContextMenuAction contextMenuAction, bool isEnabled)
        {
            return new ContextMenuItem(isEnabled, false, "createlink", "Link erstellen", string.Empty, string.Empty, contextMenuAction);
        }

        public void FolderShareActionExecuted(FolderShareActionResult result)
        {
            lock (this.ShareResults)
            {
                this.ShareResults.Add(result);
            }
        }

        public void ClientScanStateChanged(ClientScanState newState)
        {
        }

        public void ServerScanStateChanged(ServerScanState newState)
        {
        }

        public void FileHttpClientProgressChanged(FileHttpClientProgress newProgress)
        {
        }

        public void FileDownsynced(FileDownsyncInfo info)
        {
        }
    }
}
