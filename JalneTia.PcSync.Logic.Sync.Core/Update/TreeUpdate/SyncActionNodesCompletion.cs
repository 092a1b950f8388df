/*
 * Runs sync-action tree updates on the shared root in syncWorkerData until no node matches the
 * distance function or a rescan is needed. Each pass checks for abort, then reports progress and
 * status. It then builds an updater on the current root and stores the root it returns. After that
 * it saves archive info and checks for a rescan.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class SyncActionNodesCompletion : ISyncActionNodesCompletion
    {
        private readonly ISyncWorkerData syncWorkerData;

        private readonly ISyncActionTreeUpdaterFactory syncActionTreeUpdaterFactory;

        private readonly IAbortForwarder abortForwarder;

        public SyncActionNodesCompletion(ISyncWorkerData syncWorkerData, ISyncActionTreeUpdaterFactory syncActionTreeUpdaterFactory, IAbortForwarder abortForwarder)
        {
            if (null == syncWorkerData)
            {
                throw new ArgumentNullException("syncWorkerData");
            }

            if (null == syncActionTreeUpdaterFactory)
            {
                throw new ArgumentNullException("syncActionTreeUpdaterFactory");
            }

            if (null == abortForwarder)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            this.syncWorkerData = syncWorkerData;
            this.syncActionTreeUpdaterFactory = syncActionTreeUpdaterFactory;
            this.abortForwarder = abortForwarder;
        }

        public void CompleteSyncPhaseActions(Func<IJoinedNode, uint?> getDistance)
        {
            // The condition is checked against the newly stored root on each pass. If nothing
            // matches at the start, the loop body never runs.
            while (syncWorkerData.HasMatchingNodes(getDistance))
            {
                // An abort throws between passes, so RootNode keeps the result of the last
                // finished pass.
                abortForwarder.ThrowExceptionIfAborted();

                syncWorkerData.NotifyProgress();
                syncWorkerData.NotifyStatus();

                var syncActionTreeUpdater = syncActionTreeUpdaterFactory.Create(syncWorkerData.RootNode, getDistance);
                // Storing the returned root is what lets the next HasMatchingNodes check see this
                // pass's changes.
                syncWorkerData.RootNode = syncActionTreeUpdater.Update();

                // Saved after each pass, before the rescan check, so a rescan exit still persists
                // the latest root's archive info.
                syncWorkerData.SaveArchiveInfo();

                if (syncWorkerData.NeedsImmediateRescan())
                {
                    return;
                }
            }
        }
    }
}
