/*
 * Runs the sync loop of one session on the calling thread. It merges the latest client and server
 * tree snapshots into a joined root node kept in the worker data, then completes that root phase
 * by phase. Each pass waits for snapshots at least as new as requested and refreshes the root when
 * their etags changed. It then runs unverified-node completion and three sync-action phases, with
 * file reuse between the second and third, checking after each step whether a rescan was
 * requested. A rescan asks both scanners for new snapshots and restarts the pass. A completed pass
 * publishes progress and status, records the balanced snapshot versions, clears the download area
 * and sleeps briefly. Precondition failures and operation-restart exceptions lead to a rescan, the
 * latter after a random delay; any other exception leaves the loop and goes to the error
 * controller.
 */
using System;
using NLog;
using SharedCode.Interfaces;
using JalneTia.PcSync.Logic.ShellExtension.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

namespace JalneTia.PcSync.Logic.Sync.Core
{
    public class SyncWorker : ISyncWorker
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISyncWorkerData syncWorkerData;
        private readonly IScanner<IClientScanNode> clientScanner;
        private readonly IScanner<IServerScanNode> serverScanner;
        private readonly IUnverifiedNodesCompletion unverifiedNodesCompletion;
        private readonly ISyncActionNodesCompletion syncActionNodesCompletion;
        private readonly IFileReuseNodesCompletion fileReuseNodesCompletion;
        private readonly IDownloadArea downloadArea;
        private readonly ITimeProvider timeProvider;
        private readonly IAbortForwarder abortForwarder;
        private readonly IBalancedStateController balancedStateController;
        private readonly ITrackingService trackingService;
        private readonly ISyncProcessorErrorController errorController;
        private readonly IShareOperations shareOperations;
        private readonly IShellExtensionRequestsHelper shellExtensionRequestsHelper;

        /// <summary>
        /// Used only to randomize the delay after a temporary problem.
        /// </summary>
        private readonly Random random;

        /// <summary>
        /// The client snapshot last merged into the root node. It stays null until the first
        /// refresh, and its Version is recorded as balanced after a complete pass.
        /// </summary>
        private TreeSnapshotEventArgs<IClientScanNode> clientTreeSnapshot;
        /// <summary>
        /// Lowest version the next wait accepts. It starts at 0 so any snapshot is accepted, and
        /// TriggerImmediateRescan raises it to the value the scanner returns.
        /// </summary>
        private ulong expectedClientTreeSnapshotMinimumVersion;

        private TreeSnapshotEventArgs<IServerScanNode> serverTreeSnapshot;
        private ulong expectedServerTreeSnapshotMinimumVersion;

        #endregion


        #region Parameterized Constructor

        public SyncWorker(ISyncWorkerData syncWorkerData, IScanner<IClientScanNode> clientScanner, IScanner<IServerScanNode> serverScanner,
            IUnverifiedNodesCompletion unverifiedNodesCompletion, ISyncActionNodesCompletion syncActionNodesCompletion,
            IFileReuseNodesCompletion fileReuseNodesCompletion, IDownloadArea downloadArea, ITimeProvider timeProvider,
            IAbortForwarder abortForwarder, IBalancedStateController balancedStateController,
            ITrackingService trackingService, ISyncProcessorErrorController errorController,
            IShareOperations shareOperations, IShellExtensionRequestsHelper shellExtensionRequestsHelper)
        {
            if (syncWorkerData == null) { throw new ArgumentNullException("syncWorkerData"); }
            if (clientScanner == null) { throw new ArgumentNullException("clientScanner"); }
            if (serverScanner == null) { throw new ArgumentNullException("serverScanner"); }
            if (unverifiedNodesCompletion == null) { throw new ArgumentNullException("unverifiedNodesCompletion"); }
            if (syncActionNodesCompletion == null) { throw new ArgumentNullException("syncActionNodesCompletion"); }
            if (fileReuseNodesCompletion == null) { throw new ArgumentNullException("fileReuseNodesCompletion"); }
            if (downloadArea == null) { throw new ArgumentNullException("downloadArea"); }
            if (timeProvider == null) { throw new ArgumentNullException("timeProvider"); }
            if (abortForwarder == null) { throw new ArgumentNullException("abortForwarder"); }
            if (balancedStateController == null) { throw new ArgumentNullException("balancedStateController"); }
            if (trackingService == null) { throw new ArgumentNullException("trackingService"); }
            if (errorController == null) { throw new ArgumentNullException("errorController"); }
            if (shareOperations == null) { throw new ArgumentNullException("shareOperations"); }
            if (shellExtensionRequestsHelper == null) { throw new ArgumentNullException("shellExtensionRequestsHelper"); }

            this.syncWorkerData = syncWorkerData;
            this.clientScanner = clientScanner;
            this.serverScanner = serverScanner;
            this.unverifiedNodesCompletion = unverifiedNodesCompletion;
            this.syncActionNodesCompletion = syncActionNodesCompletion;
            this.fileReuseNodesCompletion = fileReuseNodesCompletion;
            this.downloadArea = downloadArea;
            this.timeProvider = timeProvider;
            this.abortForwarder = abortForwarder;
            this.balancedStateController = balancedStateController;
            this.trackingService = trackingService;
            this.errorController = errorController;
            this.shareOperations = shareOperations;
            this.shellExtensionRequestsHelper = shellExtensionRequestsHelper;

            this.random = new Random();
            this.expectedClientTreeSnapshotMinimumVersion = 0;
            this.expectedServerTreeSnapshotMinimumVersion = 0;

        }

        #endregion


        #region ISyncWorker implementation

        /// <summary>
        /// DoWork has no normal return, so Work ends only through the catch block. The catch block
        /// ends the shell-extension session and passes the exception to the error controller.
        /// </summary>
        public void Work()
        {
            try
            {
                Logger.Debug("+++");
                shellExtensionRequestsHelper.HandleSessionStarted(shareOperations);
                DoWork();
            }
            catch (Exception e)
            {
                shellExtensionRequestsHelper.HandleSessionEnded();
                // True means the error controller has fully handled the exception. Otherwise the
                // exception is reported as unexpected under the given key.
                if (errorController.HandleExpectedException(e))
                {
                    // means: error handling done
                    Logger.Debug("--- (expected exception)");
                }
                else
                {
                    Logger.Debug("--- (unexpected exception)");
                    errorController.HandleUnexpectedException(e, "fatalsynkworkerthreaderror");
                }
            }
        }

        #endregion

        #region private operations

        private void DoWork()
        {
            // The root is loaded from the archive once, before any snapshot is merged, and status
            // is sent so it reflects the archived tree first.
            syncWorkerData.InitFromArchiveInfo();
            syncWorkerData.NotifyStatus();

            while (true)
            {
                try
                {
                    // Blocks until both scanners have produced snapshots that are new enough, and
                    // merges each one only if its root etag changed.
                    WaitForExpectedSnapshotsAndRefresh();

                    // Each completion step can place rescan requests in the root's digest. These
                    // are checked right after the step, so later phases never run on a tree that
                    // requested a rescan.
                    unverifiedNodesCompletion.CompleteUnverifiedNodes();
                    if (syncWorkerData.NeedsRescan())
                    {
                        TriggerImmediateRescan();
                        continue;
                    }

                    // The selector chooses which distance in the total digest marks the nodes to
                    // handle. The phases run in this order: archive rework, directory prepare,
                    // file reuse, required sync action.
                    syncActionNodesCompletion.CompleteSyncPhaseActions((node) => node.TotalDigest.DistanceToArchiveRework);
                    if (syncWorkerData.NeedsRescan())
                    {
                        TriggerImmediateRescan();
                        continue;
                    }

                    syncActionNodesCompletion.CompleteSyncPhaseActions((node) => node.TotalDigest.DistanceToDirectoryPrepare);
                    if (syncWorkerData.NeedsRescan())
                    {
                        TriggerImmediateRescan();
                        continue;
                    }

                    fileReuseNodesCompletion.CompleteFileReuseNodes();
                    if (syncWorkerData.NeedsRescan())
                    {
                        TriggerImmediateRescan();
                        continue;
                    }

                    syncActionNodesCompletion.CompleteSyncPhaseActions((node) => node.TotalDigest.DistanceToRequiredSyncAction);
                    if (syncWorkerData.NeedsRescan())
                    {
                        TriggerImmediateRescan();
                        continue;
                    }

                    // *** work loop completed ***

                    syncWorkerData.NotifyProgress();
                    syncWorkerData.NotifyStatus();
                    // Records the snapshot versions this complete pass was computed from, in the
                    // controller shared with the scanners.
                    balancedStateController.ClientBalancedSnapshotVersion = clientTreeSnapshot.Version;
                    balancedStateController.ServerBalancedSnapshotVersion = serverTreeSnapshot.Version;
                    // The download area is cleared only after a complete pass. The rescan paths
                    // skip this and keep its contents.
                    downloadArea.ClearAll();

                    DelayAfterNormalSyncCycle();
                }
                catch (PreconditionFailedSyncException e)
                {
                    Logger.Debug("sync precondition failed");
                    Logger.Debug(e);

                    // That delay method does nothing, so the rescan is triggered at once.
                    DelayAfterPreconditionFailed();
                    TriggerImmediateRescan();
                }
                catch (AbstractOperationRestartException e)
                {
                    if (e is OperationRestartTooManyRequestsException)
                    {
                        // Only the too-many-requests case is tracked. Every restart exception then
                        // goes through the same delay and rescan.
                        trackingService.TrackEvent("event.tc.stop", "ns_type=hidden");
                    }

                    Logger.Debug("temporary problem detected");
                    Logger.Debug(e);
                    DelayAfterTemporaryProblem();
                    TriggerImmediateRescan();
                }
            }
        }

        /// <summary>
        /// The client snapshot is awaited and merged before the server wait starts, so a slow
        /// server scan delays the pass but not the client merge.
        /// </summary>
        private void WaitForExpectedSnapshotsAndRefresh()
        {
            // snapshot type 1
            WaitForExpectedClientTreeSnapshot();
            RefreshFromLatestSuccessfulClientSnapshot();

            // snapshot type 2
            WaitForExpectedServerTreeSnapshot();
            RefreshFromLatestSuccessfulServerSnapshot();
        }

        private void WaitForExpectedClientTreeSnapshot()
        {
            while (true)
            {
                // Checked on every 100 ms poll, so an abort ends the wait with the forwarder's
                // exception instead of waiting for a snapshot.
                abortForwarder.ThrowExceptionIfAborted();

                TreeSnapshotEventArgs<IClientScanNode> latestSuccessfulSnapshot = clientScanner.LatestSuccessfulSnapshot;

                // Null means the scanner has no successful snapshot yet. For example, with an
                // expected minimum of 5, a snapshot of version 4 means another 100 ms sleep, while
                // version 5 or higher ends the wait.
                if (latestSuccessfulSnapshot != null && latestSuccessfulSnapshot.Version >= expectedClientTreeSnapshotMinimumVersion)
                {
                    return;
                }

                timeProvider.SleepMilliseconds(100);
            }
        }


        private void WaitForExpectedServerTreeSnapshot()
        {
            while (true)
            {
                abortForwarder.ThrowExceptionIfAborted();

                TreeSnapshotEventArgs<IServerScanNode> latestSuccessfulSnapshot = serverScanner.LatestSuccessfulSnapshot;

                
                if (latestSuccessfulSnapshot != null && latestSuccessfulSnapshot.Version >= expectedServerTreeSnapshotMinimumVersion)
                {
                    return;
                }

                timeProvider.SleepMilliseconds(100);
            }
        }


        private void RefreshFromLatestSuccessfulClientSnapshot()
        {
            // read access to atomic reference
            TreeSnapshotEventArgs<IClientScanNode> latestSuccessfulSnapshot = clientScanner.LatestSuccessfulSnapshot;

            // This relies on the preceding wait having seen a non-null snapshot. If the root etag
            // is unchanged, both the stored snapshot and the root node are kept, so an unchanged
            // tree does not reset the workflow state.
            if (clientTreeSnapshot == null || latestSuccessfulSnapshot.RootNode.Data.Etag.Equals(clientTreeSnapshot.RootNode.Data.Etag) == false)
            {
                clientTreeSnapshot = latestSuccessfulSnapshot;

                // read-modify-write operation
                IJoinedNode rootNode = syncWorkerData.RootNode;
                IJoinedData data = rootNode.Data;
                data = data.SetClientScanNode(clientTreeSnapshot.RootNode);
                // Marking the root ScanUnverified puts it back into the unverified-completion
                // phase after the client tree has changed.
                data = data.SetWorkflowState(WorkflowState.ScanUnverified);
                // Each setter's result is assigned back, so the worker data ends up holding a
                // replaced root node rather than an edited one.
                syncWorkerData.RootNode = rootNode.SetData(data);
            }
        }

        private void RefreshFromLatestSuccessfulServerSnapshot()
        {
            // read access to atomic reference
            TreeSnapshotEventArgs<IServerScanNode> latestSuccessfulSnapshot = serverScanner.LatestSuccessfulSnapshot;

            // The server side compares MetaEtag where the client side compares Etag. Otherwise the
            // logic matches the client refresh.
            if (serverTreeSnapshot == null || latestSuccessfulSnapshot.RootNode.Data.MetaEtag.Equals(serverTreeSnapshot.RootNode.Data.MetaEtag) == false)
            {
                serverTreeSnapshot = latestSuccessfulSnapshot;

                // read-modify-write operation
                IJoinedNode rootNode = syncWorkerData.RootNode;
                IJoinedData data = rootNode.Data;
                data = data.SetServerScanNode(serverTreeSnapshot.RootNode);
                data = data.SetWorkflowState(WorkflowState.ScanUnverified);
                syncWorkerData.RootNode = rootNode.SetData(data);
            }
        }

        private void TriggerImmediateRescan()
        {
            // Each scanner returns the version the next snapshot must reach. For example, if it
            // returns 8, the next wait keeps polling while the latest snapshot is still 7.
            expectedClientTreeSnapshotMinimumVersion = clientScanner.TriggerNewSuccessfulSnapshotCalculation();
            expectedServerTreeSnapshotMinimumVersion = serverScanner.TriggerNewSuccessfulSnapshotCalculation();
        }

        private void DelayAfterNormalSyncCycle()
        {
            // A fixed 100 ms pause between complete passes. It cannot be interrupted, unlike the
            // temporary-problem delay.
            timeProvider.SleepMilliseconds(100);
        }

        private void DelayAfterPreconditionFailed()
        {
            // do nothing
        }

        private void DelayAfterTemporaryProblem()
        {
            // Next(200, 400) returns a value from 200 to 399 slices of 100 ms, which is 20.0 to
            // 39.9 seconds. The log uses integer division, so 257 is logged as 25.
            int waitCount = random.Next(200, 400);
            Logger.Debug("delay [s]: {0}", waitCount / 10);

            // big timeout loop broken into smaller slices
            for (int counter = 0; counter < waitCount; counter++)
            {
                // The abort check on each slice lets a stop cut the delay short within about 100
                // ms.
                abortForwarder.ThrowExceptionIfAborted();
                timeProvider.SleepMilliseconds(100);
            }
        }

        #endregion
    }
}
