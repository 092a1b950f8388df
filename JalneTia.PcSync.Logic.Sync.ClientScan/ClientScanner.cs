/*
 * Keeps an in-memory tree of client-side nodes up to date on one thread and publishes numbered
 * snapshots of it. Run subscribes to the watcher's node-task provider, starts the watcher, resets
 * the root and then loops. Each pass applies at most one change: queued watcher tasks come first,
 * then failed nodes whose retry time has come, then undefined nodes, each through a tree updater
 * that returns a new root. Only when none applies and no retry time is pending does it publish
 * rootNode with the current version and increment the counter. The counter and the published
 * snapshot are shared under locker with TriggerNewSuccessfulSnapshotCalculation.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.TreeUpdate;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
using System;
using JalneTia.PcSync.Logic.Sync.ClientScan.Node;

namespace JalneTia.PcSync.Logic.Sync.ClientScan
{
    public class ClientScanner : IScanner<IClientScanNode>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ITimeProvider timeProvider;
        private readonly IAbortForwarder abortForwarder;
        private readonly IWatcherAdapter watcherAdapter;
        private readonly INodeTaskTreeUpdaterFactory nodeTaskTreeUpdaterFactory;
        private readonly IDefaultTreeUpdaterFactory<IClientScanNode> failedPathTreeUpdaterFactory;
        private readonly IDefaultTreeUpdaterFactory<IClientScanNode> undefinedPathTreeUpdaterFactory;
        private readonly IBalancedStateController balancedStateController;
        private readonly ISyncProcessorErrorController errorController;
        private readonly IClientScanStateListener clientScanStateListener;

        /// <summary>
        /// Guards successfulSnapshotVersion and LatestSuccessfulSnapshot where they are read or
        /// published together.
        /// </summary>
        private readonly object locker;
        /// <summary>
        /// True from the first change applied after a snapshot until the next idle pass, and
        /// reported to the listener as part of the scan state.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Set by the provider's failure event and turned into a session-stop exception at the
        /// start of the next loop pass.
        /// </summary>
        private bool hasNodeTaskProviderFailed;
        /// <summary>
        /// Version the next published snapshot will carry; starts at 0 and grows by one on every
        /// idle pass, even when nothing changed.
        /// </summary>
        private ulong successfulSnapshotVersion;
        /// <summary>
        /// Replaced as a whole by each updater's result rather than edited in place.
        /// </summary>
        private IClientScanNode rootNode;

        public ClientScanner(ITimeProvider timeProvider, IAbortForwarder abortForwarder, IWatcherAdapter watcherAdapter, INodeTaskTreeUpdaterFactory nodeTaskTreeUpdaterFactory, IDefaultTreeUpdaterFactory<IClientScanNode> failedPathTreeUpdaterFactory, IDefaultTreeUpdaterFactory<IClientScanNode> undefinedPathTreeUpdaterFactory, IBalancedStateController balancedStateController, ISyncProcessorErrorController errorController, IClientScanStateListener clientScanStateListener)
        {
            Logger.Debug("+++");

            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }
            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }
            if (watcherAdapter == null)
            {
                throw new ArgumentNullException("watcherAdapter");
            }
            if (nodeTaskTreeUpdaterFactory == null)
            {
                throw new ArgumentNullException("nodeTaskTreeUpdaterFactory");
            }
            if (failedPathTreeUpdaterFactory == null)
            {
                throw new ArgumentNullException("failedPathTreeUpdaterFactory");
            }
            if (undefinedPathTreeUpdaterFactory == null)
            {
                throw new ArgumentNullException("undefinedPathTreeUpdaterFactory");
            }
            if (balancedStateController == null)
            {
                throw new ArgumentNullException("balancedStateController");
            }
            if (errorController == null)
            {
                throw new ArgumentNullException("errorController");
            }
            if (clientScanStateListener == null)
            {
                throw new ArgumentNullException("clientScanStateListener");
            }

            this.timeProvider = timeProvider;
            this.abortForwarder = abortForwarder;
            this.watcherAdapter = watcherAdapter;
            this.nodeTaskTreeUpdaterFactory = nodeTaskTreeUpdaterFactory;
            this.failedPathTreeUpdaterFactory = failedPathTreeUpdaterFactory;
            this.undefinedPathTreeUpdaterFactory = undefinedPathTreeUpdaterFactory;
            this.balancedStateController = balancedStateController;
            this.errorController = errorController;
            this.clientScanStateListener = clientScanStateListener;

            locker = new object();
            isDirty = false;
            hasNodeTaskProviderFailed = false;
            successfulSnapshotVersion = 0;
            LatestSuccessfulSnapshot = null;

            Logger.Debug("---");
        }

        /// <summary>
        /// Exposes whatever root the loop last assigned, which may be a tree still being filled in,
        /// unlike LatestSuccessfulSnapshot.
        /// </summary>
        public IClientScanNode CurrentRootNode { get { return rootNode; } }

        public TreeSnapshotEventArgs<IClientScanNode> LatestSuccessfulSnapshot { get; private set; }

        #region TriggerNewSuccessfulSnapshotCalculation

        /// <summary>
        /// Returns the counter plus two without changing anything. Example: after snapshots 0 to 4
        /// were published the counter is 5, the next snapshot will carry 5, and this returns 7.
        /// </summary>
        public ulong TriggerNewSuccessfulSnapshotCalculation()
        {
            lock (locker)
            {
                return successfulSnapshotVersion + 2;
            }
        }

        #endregion

        #region Run

        public void Run()
        {
            try
            {
                Logger.Debug("+++");
                DoRun();
            }
            catch (Exception exception)
            {
                // Exceptions the error controller accepts as expected end the thread quietly; all
                // others are reported under a fixed error key, and neither kind propagates out of
                // Run.
                if (errorController.HandleExpectedException(exception))
                {
                    Logger.Debug("--- (expected exception)");
                    return;
                }
                Logger.Debug("--- (unexpected exception)");
                errorController.HandleUnexpectedException(exception, "fatalclientscannerthreaderror");
            }
        }

        private void DoRun()
        {
            Logger.Debug("+++");

            // Subscribed before starting so that a failure during startup is still recorded.
            watcherAdapter.NodeTaskProvider.ProviderFailedEvent += HandleNodeTaskProviderFailed;

            try
            {
                watcherAdapter.StartWatcher();
            }
            catch (Exception exception)
            {
                // On a failed start the watcher is stopped and the handler removed before the
                // exception is wrapped as sync-dir-not-ready at the root path.
                watcherAdapter.StopWatcher();

                watcherAdapter.NodeTaskProvider.ProviderFailedEvent -= HandleNodeTaskProviderFailed;

                Logger.Debug("---");
                throw new SessionStopSyncDirNotReadyException(new Context("/"), "failed to start client watcher", exception);
            }

            try
            {
                ClearRoot();

                RunLoop();
            }
            finally
            {
                // Runs however the loop ends, including aborts and session stops, so the watcher
                // is stopped and the handler is not left attached.
                watcherAdapter.StopWatcher();

                watcherAdapter.NodeTaskProvider.ProviderFailedEvent -= HandleNodeTaskProviderFailed;

                Logger.Debug("---");
            }
        }

        private void HandleNodeTaskProviderFailed(object sender, EventArgs eventArgs)
        {
            Logger.Debug("node task provider failed --- sync dir not ready");
            // Only sets the flag; RunLoop checks it, so the failure surfaces at the start of the
            // next pass.
            hasNodeTaskProviderFailed = true;
        }

        private void ClearRoot()
        {
            // Builds a fresh root holding a single directory whose data is set to undefined; the
            // Set calls return new objects, so each result has to be reassigned.
            IClientScanNode node = new ClientScanNode(new ClientScanData());
            var data = node.Data;

            data = data.SetIsDir(true);

            data = data.SetToUndefined();

            node = node.SetData(data);
            rootNode = node;
        }

        #region RunLoop

        private void RunLoop()
        {
            while (true)
            {
                // Abort is checked before any work, so a pending abort stops the scan within one
                // pass, including right after the 100 ms sleep.
                abortForwarder.ThrowExceptionIfAborted();

                if (hasNodeTaskProviderFailed)
                {
                    throw new SessionStopSyncDirNotReadyException(new Context("/"), "node task provider failed", null);
                }

                if (HasUpdateViaNodeTask())
                {
                    // Before each change the current counter is recorded as not balanced; then the
                    // tree is marked dirty, updated and the listener told.
                    balancedStateController.ClientNotBalancedSnapshotVersion = successfulSnapshotVersion;

                    isDirty = true;

                    UpdateViaNodeTask();

                    NotifyClientStateListener();
                }
                else if (HasDueUpdateViaFailedNode())
                {
                    balancedStateController.ClientNotBalancedSnapshotVersion = successfulSnapshotVersion;

                    isDirty = true;

                    UpdateViaFailedNode();

                    NotifyClientStateListener();
                }
                else if (HasUpdateViaUndefinedNode())
                {
                    balancedStateController.ClientNotBalancedSnapshotVersion = successfulSnapshotVersion;

                    isDirty = true;

                    UpdateViaUndefinedNode();

                    NotifyClientStateListener();
                }
                else
                {
                    // A retry time that is not yet due blocks publishing, so a tree with
                    // outstanding errors is not published as a successful snapshot; the loop only
                    // sleeps.
                    if (HasNoPendingUpdateViaFailedNode())
                    {
                        var wasDirty = isDirty;

                        isDirty = false;

                        NotifyClientStateListener();

                        // Publishing and incrementing happen under one lock, so
                        // TriggerNewSuccessfulSnapshotCalculation never sees a counter out of step
                        // with the published snapshot. Example: with counter 3, snapshot 3 is
                        // published and the counter becomes 4.
                        lock (locker)
                        {
                            LatestSuccessfulSnapshot = new TreeSnapshotEventArgs<IClientScanNode>(rootNode, successfulSnapshotVersion);
                            ++successfulSnapshotVersion;
                        }

                        if (wasDirty)
                        {
                            Logger.Debug("is not dirty any more; snapshot version: {0}", successfulSnapshotVersion);
                        }
                    }

                    // Sleeps only when no update ran, so queued work is processed back to back.
                    timeProvider.SleepMilliseconds(100);
                }
            }
        }

        #region NodeTaskTreeUpdater

        private bool HasUpdateViaNodeTask()
        {
            return watcherAdapter.NodeTaskProvider.TaskCount > 0;
        }

        private void UpdateViaNodeTask()
        {
            Logger.Debug("+++");
            Logger.Debug("is dirty; snapshot version: {0}", successfulSnapshotVersion);

            // Takes one task per pass; HasUpdateViaNodeTask has already checked that at least one
            // is queued.
            var nodeTask = watcherAdapter.NodeTaskProvider.GetNextTask();

            Logger.Debug("task path: {0}", nodeTask.Path.ToString());

            if (nodeTask is NodeTaskClear)
            {
                Logger.Debug("task is NodeTaskClear");

                // A clear task discards the whole tree instead of running an updater.
                ClearRoot();

                Logger.Debug("---");
                return;
            }

            if (nodeTask is NodeTaskReset)
            {
                Logger.Debug("task is NodeTaskReset");

                // A reset task rebuilds the node at the task path; null means no child is removed.
                var nodeTaskTreeUpdater = nodeTaskTreeUpdaterFactory.Create(rootNode, nodeTask.Path, null);

                rootNode = nodeTaskTreeUpdater.Update();

                Logger.Debug("---");
                return;
            }

            if (nodeTask is NodeTaskDeleteAndResetParent)
            {
                Logger.Debug("task is NodeTaskDeleteAndResetParent");

                // Example: for a task at a/b/c the updater works on a/b and removes its child c.
                var keyOfTargetChildToDelete = nodeTask.Path.Name;
                var parentNodePath = nodeTask.Path.ParentPath;

                var nodeTaskTreeUpdater = nodeTaskTreeUpdaterFactory.Create(rootNode, parentNodePath, keyOfTargetChildToDelete);

                rootNode = nodeTaskTreeUpdater.Update();

                Logger.Debug("---");
                return;
            }

            // Any other task type ends the thread through Run's unexpected-exception path.
            throw new InvalidOperationException("unexpected node task type");
        }

        #endregion

        #region FailedPathTreeUpdater

        private bool HasNoPendingUpdateViaFailedNode()
        {
            // True only when the root's total digest holds no retry time for any node.
            return rootNode.TotalDigest.OldestErrorRetryTime == null;
        }

        private bool HasDueUpdateViaFailedNode()
        {
            var dueTime = rootNode.TotalDigest.OldestErrorRetryTime;
            if (dueTime == null)
            {
                return false;
            }

            var nowTime = new Utc(DateTime.UtcNow);
            // Due when the current UTC time is equal to or later than the oldest retry time.
            return nowTime.CompareTo(dueTime) >= 0;
        }

        private void UpdateViaFailedNode()
        {
            Logger.Debug("+++");
            Logger.Debug("is dirty; snapshot version: {0}", successfulSnapshotVersion);

            var failedPathTreeUpdater = failedPathTreeUpdaterFactory.Create(rootNode);

            rootNode = failedPathTreeUpdater.Update();

            Logger.Debug("---");
        }

        #endregion

        #region UndefinedPathTreeUpdater

        private bool HasUpdateViaUndefinedNode()
        {
            // The digest carries a distance to an undefined node when one exists; any value,
            // including zero for an undefined root, counts as work.
            return rootNode.TotalDigest.DistanceToUndefinedNode.HasValue;
        }

        private void UpdateViaUndefinedNode()
        {
            Logger.Debug("+++");
            Logger.Debug("is dirty; snapshot version: {0}", successfulSnapshotVersion);

            var undefinedPathTreeUpdater = undefinedPathTreeUpdaterFactory.Create(rootNode);

            rootNode = undefinedPathTreeUpdater.Update();

            Logger.Debug("---");
        }

        #endregion

        #region ClientScanStateListener

        private void NotifyClientStateListener()
        {
            var digest = rootNode.TotalDigest;
            // The state combines the dirty flag with the scanned byte, file and directory totals
            // from the root digest.
            var clientScanState = new ClientScanState(isDirty, digest.ScannedBytes, digest.ScannedFiles, digest.ScannedDirectories);
            clientScanStateListener.ClientScanStateChanged(clientScanState);
        }

        #endregion

        #endregion

        #endregion
    }
}
