/*
 * Runs the server scan: loads the saved scan tree, or starts from an empty root, then loops over
 * passes. Each pass marks the root unverified, then applies one path update at a time until the
 * root digest reports no unverified node. The tree is saved after every step and the listener is
 * notified. Once a pass completes, exclusions are marked, a numbered snapshot is published, and
 * the scanner waits 40 to 60 seconds unless another thread forces a new pass. The forced-pass
 * flag, running flag, snapshot version and latest snapshot are shared with other threads through a
 * lock, while the tree itself is replaced only inside Run.
 */
using NLog;
using System;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

namespace JalneTia.PcSync.Logic.Sync.ServerScan
{
    /// <summary>
    /// Scanner that keeps an immutable tree of server resources, replacing the whole root reference
    /// on every change.
    /// </summary>
    public class ServerScanner : IScanner<IServerScanNode>
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerScanTreeRepository treeRepository;
        private readonly IDefaultTreeUpdaterFactory<IServerScanNode> unverifiedPathTreeUpdaterFactory;
        private readonly IExclusionMarker exclusionMarker;
        private readonly IAbortForwarder abortForwarder;
        private readonly ITimeProvider timeProvider;
        private readonly IBalancedStateController balancedStateController;
        private readonly ISyncProcessorErrorController errorController;
        private readonly IServerScanStateListener serverScanStateListener;

        /// <summary>
        /// Source of the random delay lengths, which vary so waits are not fixed intervals.
        /// </summary>
        private readonly System.Random random;
        /// <summary>
        /// Guards the forced-pass flag, running flag, snapshot version and latest snapshot when
        /// they are changed in the lock methods below.
        /// </summary>
        private readonly object locker;
        /// <summary>
        /// True while the root's MetaEtag differs from the root at the end of the last completed
        /// pass; it is cleared when a pass completes and is reported to the listener.
        /// </summary>
        private bool isDirty;
        private bool isScanCycleRunning;
        private bool isForcedScanCyclePending;
        /// <summary>
        /// Version that the next completed pass will publish; it starts at 0 and is raised by one
        /// after each published snapshot.
        /// </summary>
        private ulong successfulSnapshotVersion;

        #region Root

        private IServerScanNode rootNode;

        #endregion Root

        #endregion Fields

        #region Constructors

        public ServerScanner(
            IServerScanTreeRepository treeRepository,
            IDefaultTreeUpdaterFactory<IServerScanNode> unverifiedPathTreeUpdaterFactory,
            IExclusionMarker exclusionMarker,
            IAbortForwarder abortForwarder,
            ITimeProvider timeProvider,
            IBalancedStateController balancedStateController,
            ISyncProcessorErrorController errorController,
            IServerScanStateListener serverScanStateListener)
        {
            Logger.Debug("+++");

            if (treeRepository == null)
            {
                throw new ArgumentNullException("treeRepository");
            }
            if (unverifiedPathTreeUpdaterFactory == null)
            {
                throw new ArgumentNullException("unverifiedPathTreeUpdaterFactory");
            }
            if (exclusionMarker == null)
            {
                throw new ArgumentNullException("exclusionMarker");
            }
            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }
            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }
            if (balancedStateController == null)
            {
                throw new ArgumentNullException("balancedStateController");
            }
            if (errorController == null)
            {
                throw new ArgumentNullException("errorController");
            }
            if (serverScanStateListener == null)
            {
                throw new ArgumentNullException("serverScanStateListener");
            }

            this.treeRepository = treeRepository;
            this.unverifiedPathTreeUpdaterFactory = unverifiedPathTreeUpdaterFactory;
            this.exclusionMarker = exclusionMarker;
            this.abortForwarder = abortForwarder;
            this.timeProvider = timeProvider;
            this.balancedStateController = balancedStateController;
            this.errorController = errorController;
            this.serverScanStateListener = serverScanStateListener;

            random = new System.Random();
            locker = new object();
            isDirty = false;
            isScanCycleRunning = false;
            isForcedScanCyclePending = false;
            successfulSnapshotVersion = 0UL;

            LatestSuccessfulSnapshot = null;

            Logger.Debug("---");
        }

        #endregion Constructors

        #region Properties

        #region Root

        /// <summary>
        /// Can return a tree in the middle of a pass that still holds unverified nodes, and is null
        /// before Run has loaded the root.
        /// </summary>
        public IServerScanNode CurrentRootNode
        {
            get { return rootNode; }
        }

        /// <summary>
        /// Stays null until the first pass finishes; after that it is replaced only at the end of
        /// each pass.
        /// </summary>
        public TreeSnapshotEventArgs<IServerScanNode> LatestSuccessfulSnapshot { get; private set; }

        #endregion Root

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Returns the version of the first snapshot guaranteed to come from a pass started after
        /// this call; see ForceScanCycle for how the number is chosen.
        /// </summary>
        public ulong TriggerNewSuccessfulSnapshotCalculation()
        {
            return ForceScanCycle();
        }
        /// <summary>
        /// Catches all exceptions.
        /// </summary>
        public void Run()
        {
            try
            {
                Logger.Debug("+++");

                // Must run before RunLoop, which reads rootNode straight away.
                InitRoot();

                RunLoop();
            }
            catch (Exception exception)
            {
                // Expected exceptions end the thread without an error report, while anything else
                // is passed on as fatal under the given key.
                if (errorController.HandleExpectedException(exception))
                {
                    Logger.Debug("--- (expected exception)");
                    return;
                }
                else
                {
                    Logger.Debug("--- (unexpected exception)");
                    errorController.HandleUnexpectedException(exception, "fatalserverscannerthreaderror");
                }
            }
        }

        #endregion Public Methods

        #region Private Root Methods (Command)

        /// <summary>
        /// Loads the root node from the repository or creates an empty one.
        /// </summary>
        private void InitRoot()
        {
            // A null result means no saved tree, so an empty root is built below.
            rootNode = treeRepository.LoadTree();

            if (rootNode == null)
            {
                Logger.Debug("init with empty root node");
                rootNode = new ServerScanNode(new ServerScanData());
            }
        }

        /// <summary>
        /// Infinite loop.
        /// </summary>
        private void RunLoop()
        {
            // Reports the state of the loaded tree before the first pass starts.
            NotifyScanStateListener();

            // Root as it stood at the end of the last completed pass, first the loaded tree; its
            // MetaEtag is the reference for detecting server changes.
            IServerScanNode lastRootVersion = rootNode;
            while (true)
            {
                // Clears the forced flag at the start, so a request that arrives during this pass
                // causes another pass right after it.
                StartScanCycle();

                // The root gets a fixed type and id and has its node-verified hint cleared every
                // pass, so the loop below re-inspects the tree from the top.
                IServerScanData rootData = rootNode.Data;
                rootData = rootData.SetResourceType("aliascontainer");
                rootData = rootData.SetResourceId("ROOT");
                rootData = rootData.SetIsNodeInfoVerifiedHint(false);
                rootNode = rootNode.SetData(rootData);

                // Each Update handles one selected path, and the pass ends only when the digest
                // has no distance to an unverified node left.
                while (rootNode.TotalDigest.DistanceToUnverifiedNode != null)
                {
                    abortForwarder.ThrowExceptionIfAborted();

                    try
                    {
                        // A new updater is built from the current root for each step, so every
                        // step works on the result of the one before.
                        rootNode = unverifiedPathTreeUpdaterFactory.Create(rootNode).Update();

                        // Any MetaEtag change against the last completed pass marks the scan dirty
                        // and records the current snapshot version as not balanced with the
                        // server.
                        if (!rootNode.Data.MetaEtag.Equals(lastRootVersion.Data.MetaEtag))
                        {
                            balancedStateController.ServerNotBalancedSnapshotVersion = successfulSnapshotVersion;
                            isDirty = true;
                        }
                        NotifyScanStateListener();

                        // Saving after every step keeps the progress of a partly finished pass in
                        // the repository.
                        treeRepository.SaveTree(rootNode);
                    }
                    catch (AbstractOperationRestartException exception)
                    {
                        Logger.Debug("temporary problem detected");
                        Logger.Debug(exception);

                        DelayAfterTemporaryProblem();
                    }
                }

                // Exclusions are marked only on a fully verified tree, and that result becomes the
                // reference for the next pass.
                rootNode = exclusionMarker.MarkExclusions(rootNode);
                lastRootVersion = rootNode;
                isDirty = false;
                NotifyScanStateListener();

                // Publishes the snapshot before the wait, so callers can see it while the scanner
                // is idle.
                EndScanCycle();
                DelayUntilStartOfNextScanCycle();
            }
        }

        private void DelayUntilStartOfNextScanCycle()
        {
            // 400 to 599 steps of 100 ms give 40.0 to 59.9 seconds; the log shows whole seconds,
            // so 450 steps are shown as 45.
            int iterations = random.Next(400, 600); // 40-60s
            Logger.Debug("delay [s]: {0}", iterations / 10);

            for (int i = 0; i < iterations; i++)
            {
                abortForwarder.ThrowExceptionIfAborted();

                // Read without the lock; a forced request ends the wait within about 100 ms.
                if (isForcedScanCyclePending)
                {
                    return;
                }

                timeProvider.SleepMilliseconds(100);
            }
        }

        private void DelayAfterTemporaryProblem()
        {
            // 200 to 399 steps of 100 ms give 20.0 to 39.9 seconds; unlike the pass delay, this
            // wait ignores forced requests.
            int iterations = random.Next(200, 400); // 20-40s
            Logger.Debug("delay [s]: {0}", iterations / 10);

            for (int i = 0; i < iterations; i++)
            {
                abortForwarder.ThrowExceptionIfAborted();

                timeProvider.SleepMilliseconds(100);
            }
        }

        #endregion Private Root Methods

        #region Private Synchronization Methods (Command)

        /// <summary>
        /// If the version is 3 and no pass is running, the next pass publishes 3, so 3 is returned.
        /// If a pass is already running, it publishes 3 but may have started before the request, so
        /// 4 is returned.
        /// </summary>
        private ulong ForceScanCycle()
        {
            lock (locker)
            {
                isForcedScanCyclePending = true;

                ulong resultVersion = successfulSnapshotVersion;
                if (isScanCycleRunning)
                {
                    resultVersion++;
                }

                return resultVersion;
            }
        }

        private void StartScanCycle()
        {
            lock (locker)
            {
                isForcedScanCyclePending = false;
                isScanCycleRunning = true;
            }
        }

        private void EndScanCycle()
        {
            lock (locker)
            {
                // The snapshot takes the version before the increment, so the first completed pass
                // publishes version 0.
                LatestSuccessfulSnapshot = new TreeSnapshotEventArgs<IServerScanNode>(rootNode, successfulSnapshotVersion);

                isScanCycleRunning = false;
                successfulSnapshotVersion++;
            }
        }

        private void NotifyScanStateListener()
        {
            // The listener receives the dirty flag and the scanned byte, file and directory totals
            // from the root digest.
            IServerScanDigest digest = rootNode.TotalDigest;
            ServerScanState state = new ServerScanState(
                isDirty,
                digest.ScannedBytes,
                digest.ScannedFiles,
                digest.ScannedDirectories);
            serverScanStateListener.ServerScanStateChanged(state);
        }

        #endregion Private Synchronization Methods
    }
}
