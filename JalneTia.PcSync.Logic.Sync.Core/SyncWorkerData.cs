/*
 * Holds the joined root node of the sync tree for the worker and answers questions about the tree
 * from the root's total digest. The root is loaded from and saved to an archive tree repository,
 * and it is passed to the progress and status notifiers when asked. The queries read only
 * RootNode.TotalDigest, so they describe the whole tree as summarized at the root.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core
{
    public class SyncWorkerData : ISyncWorkerData
    {

        #region Fields

        private readonly IArchiveTreeRepository archiveTreeRepository;
        private readonly ISyncProgressNotifier syncProgressNotifier;
        private readonly ISyncStatusNotifier syncStatusNotifier;

        /// <summary>
        /// This stays null until InitFromArchiveInfo or the setter assigns it. Every query and
        /// notify method uses it, so it must be set before any of them is called.
        /// </summary>
        private IJoinedNode rootNode;

        #endregion


        #region Parameterized Constructor

        public SyncWorkerData(IArchiveTreeRepository archiveTreeRepository, 
            ISyncProgressNotifier syncProgressNotifier,
            ISyncStatusNotifier syncStatusNotifier)
        {

            if (archiveTreeRepository == null) throw new ArgumentNullException("archiveTreeRepository");
            if (syncProgressNotifier == null) throw new ArgumentNullException("syncProgressNotifier");
            if (syncStatusNotifier == null) throw new ArgumentNullException("syncStatusNotifier");

            this.archiveTreeRepository = archiveTreeRepository;
            this.syncProgressNotifier = syncProgressNotifier;
            this.syncStatusNotifier = syncStatusNotifier;
        }

        #endregion


        #region ISyncWorkerData implementation

        public IJoinedNode RootNode 
        {  
            get { return rootNode;  }
            set
            {
                // Rejecting null keeps the root non-null once set. Because InitFromArchiveInfo
                // also goes through this setter, a null tree from LoadTree throws here.
                if (value == null) throw new ArgumentNullException("value");
                rootNode = value;
            }
        }
        public void InitFromArchiveInfo()
        {
            RootNode = archiveTreeRepository.LoadTree();
        }

        public void SaveArchiveInfo()
        {
            archiveTreeRepository.SaveTree(RootNode);
        }

        public void NotifyProgress()
        {
            syncProgressNotifier.Notify(RootNode);
        }

        public void NotifyStatus()
        {
            syncStatusNotifier.Notify(RootNode);
        }

        public bool HasUnverifiedNodes()
        {
            // A null distance means no unverified node exists anywhere in the tree.
            return (RootNode.TotalDigest.DistanceToUnverifiedNode != null);
        }

        public Boolean HasMatchingNodes(Func<IJoinedNode, uint?> getDistance)
        {
            if (getDistance == null) throw new ArgumentNullException("getDistance");

            // For example, the selector node => node.TotalDigest.DistanceToDirectoryPrepare yields
            // a value exactly when at least one node needs directory preparation.
            return getDistance(RootNode).HasValue;
        }

        public bool NeedsRescan()
        {
            // Either a future or an immediate rescan request counts here. NeedsImmediateRescan
            // counts only immediate requests.
            return (RootNode.TotalDigest.HasNestedFutureRescanRequest || RootNode.TotalDigest.HasNestedImmediateRescanRequest);
        }

        public bool NeedsImmediateRescan()
        {
            return RootNode.TotalDigest.HasNestedImmediateRescanRequest;
        }

        #endregion

    }
}
