/*
 * Builds a one-level tree of the server's top-level folders on a worker thread and marks the
 * folders that saved exclusions leave out. StartAnalysis moves the state from Idle to Starting
 * under a lock and starts RunAnalysis. RunAnalysis inspects the server from the root with a
 * short-lived session and removes special folders. It then builds SummaryRoot from the container
 * children and applies the exclusion tree read from metadata. It ends in Finished or Failed.
 * StateChangedEvent fires on every state assignment, on the assigning thread. AbortAnalysis only
 * signals the abort forwarder that the server inspector receives.
 */
namespace JalneTia.PcSync.Logic.Sync.Core
{
    using System;
    using System.Threading;

    using NLog;

    using SharedCode.Interfaces;

    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;

    public class SelectiveSyncAnalysis : ISelectiveSyncAnalysis
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IProgramConfiguration programConfiguration;
        private readonly ITrackingService trackingService;
        private readonly IMetaDataStore metaDataStore;
        private readonly ISessionManager sessionManager;
        private readonly IServerInspectorConfigurator serverInspectorConfigurator;
        private readonly string userName;
        private readonly string password;
        /// <summary>
        /// When true, GetExclusionRoot skips the metadata store and passes null to the exclusion
        /// helper.
        /// </summary>
        private readonly bool hasUserChanged;
        /// <summary>
        /// Created once per instance and handed to the server inspector in InspectServer, so
        /// AbortAnalysis reaches the running inspection through it.
        /// </summary>
        private readonly IAbortForwarder abortForwarder;
        /// <summary>
        /// Guards only the Idle check and the switch to Starting in StartAnalysis; the worker
        /// thread later assigns Finished or Failed outside this lock.
        /// </summary>
        private readonly object stateLocker;
        private SelectiveSyncAnalysisState state;

        public SelectiveSyncAnalysis(
            IProgramConfiguration programConfiguration,
            ITrackingService trackingService,
            IMetaDataStore metaDataStore,
            ISessionManager sessionManager,
            IServerInspectorConfigurator serverInspectorConfigurator,
            string userName,
            string password,
            bool hasUserChanged)
        {
            Logger.Debug("+++");

            this.programConfiguration = programConfiguration ?? throw new ArgumentNullException("programConfiguration");
            this.trackingService = trackingService ?? throw new ArgumentNullException("trackingService");
            this.metaDataStore = metaDataStore ?? throw new ArgumentNullException("metaDataStore");
            this.sessionManager = sessionManager ?? throw new ArgumentNullException("sessionManager");
            this.serverInspectorConfigurator = serverInspectorConfigurator
                                               ?? throw new ArgumentNullException("serverInspectorConfigurator");

            if (String.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("param must not be null or empty", "userName");
            }

            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentException("param must not be null or empty", "password");
            }

            this.userName = userName;
            this.password = password;
            this.hasUserChanged = hasUserChanged;

            this.abortForwarder = new AbortForwarder();
            this.stateLocker = new object();
            // Goes through the property setter, but no handler can be subscribed before the
            // constructor returns, so nothing is raised here.
            this.State = SelectiveSyncAnalysisState.Idle;

            Logger.Debug("user name: " + userName);
            Logger.Debug("--- ok");
        }

        public event EventHandler<EventArgs> StateChangedEvent;

        public SelectiveSyncAnalysisState State
        {
            get
            {
                return this.state;
            }

            private set
            {
                this.state = value;

                // Copying the delegate to a local keeps a concurrent unsubscribe from making the
                // invocation below hit null after the check.
                var handler = this.StateChangedEvent;
                if (handler == null)
                {
                    return;
                }

                var args = new EventArgs();
                handler(this, args);
            }
        }

        /// <summary>
        /// Null until RunAnalysis builds it on the worker thread; its content is complete only once
        /// State is Finished.
        /// </summary>
        public SummaryDirNode SummaryRoot { get; private set; }

        public void StartAnalysis()
        {
            Logger.Debug("+++");

            lock (this.stateLocker)
            {
                // The state never returns to Idle, so an instance runs at most one analysis, and
                // later calls return without doing anything.
                if (this.State != SelectiveSyncAnalysisState.Idle)
                {
                    Logger.Debug("--- cannot start analysis again");
                    return;
                }

                // Set inside the lock so that two concurrent callers cannot both see Idle; the
                // state then stays Starting for the whole run.
                this.State = SelectiveSyncAnalysisState.Starting;
            }

            // A Thread created this way is a foreground thread, so the process stays alive until
            // the analysis ends.
            var worker = new Thread(this.RunAnalysis) { Name = "RunAnalysisRestFs" };
            worker.Start();

            Logger.Debug("--- Ok");
        }

        public void AbortAnalysis()
        {
            Logger.Debug("+++");
            // Returns at once without waiting; State changes only when RunAnalysis ends, for
            // example to Failed if the abort surfaces as an exception.
            this.abortForwarder.Abort();
            Logger.Debug("---");
        }

        private static IServerScanNode RemoveSpecialFolders(IServerScanNode serverScanRoot)
        {
            var specialFoldersExclusions = new SpecialFoldersExclusions();
            serverScanRoot = specialFoldersExclusions.RemoveSpecialFolders(serverScanRoot);
            return serverScanRoot;
        }

        private void RunAnalysis()
        {
            Logger.Debug("+++");

            // Any exception from any step, an abort included, becomes the Failed state; it is
            // logged and not rethrown, since an unhandled exception on this thread would end the
            // process.
            try
            {
                var serverScanRoot = this.InspectServer();

                // Special folders are removed before the summary is built, so they never show up
                // as entries.
                serverScanRoot = RemoveSpecialFolders(serverScanRoot);
                this.InitSummaryRoot(serverScanRoot);

                var exclusionRoot = this.GetExclusionRoot();

                // Must run after InitSummaryRoot, because the helper works on the SummaryRoot that
                // exists at this point.
                this.UncheckExcludedNodesInSummaryTree(exclusionRoot);

                this.State = SelectiveSyncAnalysisState.Finished;
                Logger.Debug("--- Ok");
            }
            catch (Exception ex)
            {
                Logger.Debug("exception occurred:", ex);

                this.State = SelectiveSyncAnalysisState.Failed;
                Logger.Debug("--- failed");
            }
        }

        private IServerScanNode InspectServer()
        {
            try
            {
                // The finally block invalidates this session whether the inspection succeeds or
                // throws, so every analysis uses its own session.
                var sessionID = this.sessionManager.GetNewSessionId(this.userName, this.password);

                var serverInspector = this.serverInspectorConfigurator.Configure(
                    this.programConfiguration,
                    this.trackingService,
                    this.abortForwarder,
                    this.userName,
                    sessionID);

                return serverInspector.InspectResource(new Context("/"), Resource.Root);
            }
            finally
            {
                this.sessionManager.InvalidateSessionId();
            }
        }

        private ExclusionDirNode GetExclusionRoot()
        {
            ExclusionDirNode exclusionRoot = null;

            // Only an unchanged user gets the stored exclusion tree; otherwise null is returned
            // and no metadata is read.
            if (this.hasUserChanged == false)
            {
                exclusionRoot = ExclusionTreeSerializer.ReadFromMetaData(this.metaDataStore);
            }

            return exclusionRoot;
        }

        private void UncheckExcludedNodesInSummaryTree(ExclusionDirNode exclusionRoot)
        {
            var summaryTreeExclusionHelper = new SummaryTreeExclusionHelper(this.SummaryRoot);
            summaryTreeExclusionHelper.AddExclusions(exclusionRoot);
        }

        private void InitSummaryRoot(IServerScanNode serverScanRoot)
        {
            // Only direct children that are containers are copied, with size 0. Example: a root
            // holding folder "Docs", file "a.txt" and folder "Docs/Sub" yields a SummaryRoot with
            // the single child "Docs".
            this.SummaryRoot = new SummaryDirNode(String.Empty, 0);

            foreach (var subNode in serverScanRoot.ChildNodesValues)
            {
                if (subNode.IsContainer)
                {
                    var summaryDirNode = new SummaryDirNode(subNode.Key, 0);

                    this.SummaryRoot.AddChild(summaryDirNode);
                }
            }
        }
    }
}
