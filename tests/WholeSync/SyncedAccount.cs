namespace Tests.WholeSync
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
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
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
    using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
    using JalneTia.PcSync.Logic.Utilities.Time;
    using global::SmartDriveSync.Models;
    using SharedCode;
    using SharedCode.Interfaces;
    using Tests.RestFs;
    using Tests.ServerAccess;
    using Xunit;

    /// <summary>
    /// The sync engine put together as App.xaml.cs (SmartDriveSync) registers it: SyncProcessor with its state
    /// controller, session context (with RestFsQuotaProvider) and error controller (with
    /// HockeyAppExceptionReporter), the four configurators, a BalancedStateController per session,
    /// and ShellExtensionRequests (with ShellExtensionResourceConverter) as the shell extension's
    /// helper, in front of the stand-in server (ServerAccessSetup: the account with its storage,
    /// and a second session that plays another device of the same user), with the settings of
    /// ProgramSettings and a sync folder the test fills. In place of SmartDriveSync's classes that need WPF
    /// or Windows it hands in recorders: for the tray's listeners (the tray menu's view model,
    /// the transfer text, the download and share balloons), for the Explorer notices
    /// (FileSystemNotifier calls shell32's SHChangeNotify) and for the shell extension's refresh
    /// (ShellExtensionNotifier sets the named Windows events of the extension's pipe clients).
    /// WinPathConverter takes only drive-letter paths, as Explorer gives them, and Mono has no
    /// drives: the sync folder lies in a folder named "C:" that stands for drive C:, ExplorerPath
    /// spells a path from there (with "/", which WinPathConverter takes too and Mono maps after a
    /// drive letter, where it leaves "\" alone), and AsDriveC moves the working directory beside
    /// that folder, so that such a path also reaches the disk. The transfer folder's name differs
    /// from ServerAccessSetup's by more than case: MONO_IOMAP=all would make them one folder.
    /// </summary>
    internal sealed class SyncedAccount : IDisposable, ISyncProcessorStateListener, IClientScanStateListener, IServerScanStateListener,
        IFileHttpClientListener, IFileDownsyncListener, IFileSystemNotifier, IShellExtensionNotifier, IFolderShareActionListener
    {
        private readonly List<SyncProcessorState> states = new List<SyncProcessorState>();
        private readonly List<Thread> scannerThreads = new List<Thread>();
        private readonly SyncProcessorStateController stateController;
        private readonly SyncProcessorSessionContext sessionContext;

        internal SyncedAccount()
        {
            IBranding branding = new BrandingContainer().GetActiveBranding();
            Directory.CreateDirectory(this.Settings.SyncFolderPath);
            var time = new TimeProvider();
            this.stateController = new SyncProcessorStateController(this);
            this.sessionContext = new SyncProcessorSessionContext(
                this.stateController, this.Settings, this.User, Registered.SessionManager(this.Settings), Registered.QuotaProvider(this.Settings, this.Tracking), this.Tracking);
            var errorController = new SyncProcessorErrorController(this.stateController, this.sessionContext, new HockeyAppExceptionReporter(this.Settings), this.Tracking);
            this.Shell = new ShellExtensionRequests(this, this, new ShellExtensionResourceConverter(branding, this.Settings), this, path => new WinPathConverter(path), this.ExplorerPath(string.Empty));
            this.ClientScanner = new ClientScannerConfigurator(this.Settings, time, errorController, this);
            this.ServerScanner = new ServerScannerConfigurator(this.Settings, this.User, this.Tracking, time, errorController, this);
            this.Processor = new SyncProcessor(
                this.stateController,
                this.sessionContext,
                () => new BalancedStateController(new BalancedStateAdapter(this.stateController)),
                time,
                this.ClientScanner,
                this.ServerScanner,
                new SyncWorkerConfigurator(this.Settings, this.User, this.Tracking, time, this.Shell, errorController, new ShareOperationsConfigurator(this.Settings, this.User, this.Tracking), this, this));
        }

        internal ServerAccessSetup Server { get; } = new ServerAccessSetup();

        internal ProgramSettings Settings => this.Server.StandIn.Settings;

        internal UserSettings User { get; } = new UserSettings { UserName = StandIn.UserName, Password = StandIn.Password };

        internal RecordingTracking Tracking { get; } = new RecordingTracking();

        internal ClientScannerConfigurator ClientScanner { get; }

        internal ServerScannerConfigurator ServerScanner { get; }

        internal SyncProcessor Processor { get; }

        internal ShellExtensionRequests Shell { get; }

        internal List<string> ExplorerNotices { get; } = new List<string>();

        internal List<FolderShareActionResult> ShareResults { get; } = new List<FolderShareActionResult>();

        internal List<string> Downsynced { get; } = new List<string>();

        internal List<ClientScanState> ClientScanStates { get; } = new List<ClientScanState>();

        internal List<ServerScanState> ServerScanStates { get; } = new List<ServerScanState>();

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
            Wait.For(() =>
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
            Wait.For(() => this.Processor.State.RunState == RunState.Stopped);
        }

        /// <summary>
        /// Begins a session as SyncProcessor does (started, then set up: folders made, signed in,
        /// storage made) and runs on a thread of its own only the scanner that the configurator
        /// builds for it. A session begun before is first ended, as the processor ends it.
        /// </summary>
        internal IScanner<TNode> StartScanner<TNode>(Func<IBalancedStateController, IAbortForwarder, string, IScanner<TNode>> configure)
            where TNode : class
        {
            this.stateController.AbortForwarder?.Abort();
            this.scannerThreads.ForEach(thread => thread.Join());
            if (this.stateController.ChangeToStarting())
            {
                this.stateController.ChangeToStarted();
            }

            Assert.True(this.sessionContext.Setup());
            IScanner<TNode> scanner = configure(
                new BalancedStateController(new BalancedStateAdapter(this.stateController)), this.stateController.AbortForwarder, this.sessionContext.ServerSessionId);
            var scannerThread = new Thread(scanner.Run);
            scannerThread.Start();
            this.scannerThreads.Add(scannerThread);
            return scanner;
        }

        /// <summary>
        /// The scanner's first snapshot whose root fulfils the condition.
        /// </summary>
        internal static TreeSnapshotEventArgs<TNode> Snapshot<TNode>(IScanner<TNode> scanner, Func<TNode, bool> condition)
            where TNode : class
        {
            TreeSnapshotEventArgs<TNode> snapshot = null;
            Wait.For(() => (snapshot = scanner.LatestSuccessfulSnapshot) != null && condition(snapshot.RootNode));
            return snapshot;
        }

        /// <summary>
        /// The content hash of the text, as the client computes a file's and the server gives it.
        /// </summary>
        internal static string Cdash(string content)
        {
            return new Cdash(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(content))).Cdash64;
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
            return Path.Combine(this.Settings.SyncFolderPath, relativePath);
        }

        /// <summary>
        /// Writes the files ("path=content") and folders ("path/") into the sync folder.
        /// </summary>
        internal void WriteLocal(params string[] entries)
        {
            foreach (string entry in entries)
            {
                string[] parts = entry.Split('=');
                Directory.CreateDirectory(Path.GetDirectoryName(this.LocalPath(parts[0])));
                if (parts.Length == 2)
                {
                    File.WriteAllText(this.LocalPath(parts[0]), parts[1]);
                }
            }
        }

        /// <summary>
        /// The path as Explorer gives it, from drive C:.
        /// </summary>
        internal string ExplorerPath(string relativePath)
        {
            return ("C:/" + Path.GetFileName(this.Settings.SyncFolderPath) + "/" + relativePath).TrimEnd('/');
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

            Directory.CreateDirectory(this.Settings.UserDataFolderPath);
            new SelectiveSyncDialogResult(this.Settings.UserDataFolderPath).PersistChanges(root);
        }

        public void Dispose()
        {
            this.Processor.Stop();
            if (this.scannerThreads.Count > 0)
            {
                // No processor thread runs a session that StartScanner began: it ends here as that
                // thread would end it.
                this.scannerThreads.ForEach(thread => thread.Join());
                this.stateController.ChangeToStopped();
            }

            Wait.For(() => this.Processor.State.RunState == RunState.Stopped);

            // Lets the state controller's worker end, as the program's close does.
            this.Processor.BlockStarting();
            this.Server.Dispose();
        }

        public void SyncProcessorStateChanged(SyncProcessorState newState)
        {
            lock (this.states)
            {
                this.states.Add(newState);
            }
        }

        public void NotifyChange(string path)
        {
            lock (this.ExplorerNotices)
            {
                this.ExplorerNotices.Add(path);
            }
        }

        public void NotifyChangeRecursive(string path) => this.NotifyChange(path + " (recursive)");

        public void NotifyRefreshDirectoryList() => this.NotifyChange("directory list");

        public void FolderShareActionExecuted(FolderShareActionResult result)
        {
            lock (this.ShareResults)
            {
                this.ShareResults.Add(result);
            }
        }

        public void ClientScanStateChanged(ClientScanState newState)
        {
            lock (this.ClientScanStates)
            {
                this.ClientScanStates.Add(newState);
            }
        }

        public void ServerScanStateChanged(ServerScanState newState)
        {
            lock (this.ServerScanStates)
            {
                this.ServerScanStates.Add(newState);
            }
        }

        public void FileHttpClientProgressChanged(FileHttpClientProgress newProgress)
        {
        }

        public void FileDownsynced(FileDownsyncInfo info)
        {
            lock (this.Downsynced)
            {
                this.Downsynced.Add(info.FileName + " " + info.Result);
            }
        }
    }
}
