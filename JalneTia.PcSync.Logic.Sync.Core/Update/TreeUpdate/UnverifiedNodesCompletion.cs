/*
 * Runs unverified-node tree updates on the shared root in syncWorkerData until none are left or a
 * rescan is needed. Each pass checks for abort and builds an updater on the current root. It then
 * stores the returned root and checks for a rescan. Unlike the sync-action loop, it reports no
 * progress or status and saves no archive info.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class UnverifiedNodesCompletion : IUnverifiedNodesCompletion
    {
        private readonly ISyncWorkerData syncWorkerData;

        private readonly IJoinedNodeUnverifiedTreeUpdaterFactory unverifiedPathTreeUpdaterFactory;

        private readonly IAbortForwarder abortForwarder;

        public UnverifiedNodesCompletion(ISyncWorkerData syncWorkerData, IJoinedNodeUnverifiedTreeUpdaterFactory unverifiedPathTreeUpdaterFactory, IAbortForwarder abortForwarder)
        {
            if (null == syncWorkerData)
            {
                throw new ArgumentNullException("syncWorkerData");
            }

            if (null == unverifiedPathTreeUpdaterFactory)
            {
                throw new ArgumentNullException("unverifiedPathTreeUpdaterFactory");
            }

            if (null == abortForwarder)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            this.syncWorkerData = syncWorkerData;
            this.unverifiedPathTreeUpdaterFactory = unverifiedPathTreeUpdaterFactory;
            this.abortForwarder = abortForwarder;
        }

        public void CompleteUnverifiedNodes()
        {
            // Checked against the newly stored root on each pass, so the loop ends only once an
            // update leaves no unverified nodes. If none exist at the start, nothing runs.
            while (syncWorkerData.HasUnverifiedNodes())
            {
                // An abort throws between passes, so RootNode keeps the result of the last
                // finished pass.
                abortForwarder.ThrowExceptionIfAborted();

                var treeUpdater = unverifiedPathTreeUpdaterFactory.Create(syncWorkerData.RootNode);
                // Storing the returned root is what lets the loop condition see this pass's
                // changes.
                syncWorkerData.RootNode = treeUpdater.Update();

                // Returns with unverified nodes possibly still left once a rescan is needed.
                if (syncWorkerData.NeedsImmediateRescan())
                {
                    return;
                }
            }
        }
    }
}
