/*
 * Computes the summary kept for each subtree of the joined tree. It holds distances to the nearest
 * unverified node, required sync action, archive rework and directory preparation, along with
 * rescan and change flags, file counts and bytes, reuse counts and an overall sync status. One
 * constructor folds a set of child digests into one aggregate a level higher. The other combines
 * that aggregate with the node's own data and, when the node is set to UseSyncAction and no
 * unverified node is in reach, builds its SyncAction through SyncMatrix and folds in its effect. A
 * distance of 0 means the node itself, n means n levels down, and null means none.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Node
{
    using System.Collections.Generic;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using PcSync.Logic.Sync.Core.Action;
    using PcSync.Logic.Sync.Core.Contracts.Action;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.ServerScan.Contracts.Node;

    public class JoinedDigest : IJoinedDigest
    {
        public JoinedDigest(IJoinedData data, IJoinedDigest digestOverChildNodes)
        {
            var isServerScanNodeSubtreeExcluded = (data.ServerScanNode != null) && (ServerScanDataExclusionState.Explicitly == data.ServerScanNode.TotalDigest.ExclusionState);
            // The value is 0 when this node is itself ScanUnverified. Otherwise it is null when
            // the server scan marks this subtree as explicitly excluded, which hides any
            // unverified descendants, or else the children's value. The aggregate constructor has
            // already added the step down to the children, so nothing more is added here.
            DistanceToUnverifiedNode = (data.WorkflowState != WorkflowState.ScanUnverified) ? (isServerScanNodeSubtreeExcluded ? null : digestOverChildNodes.DistanceToUnverifiedNode) : (uint?) 0u;
            DistanceToRequiredSyncAction = digestOverChildNodes.DistanceToRequiredSyncAction;
            DistanceToArchiveRework = digestOverChildNodes.DistanceToArchiveRework;
            DistanceToDirectoryPrepare = digestOverChildNodes.DistanceToDirectoryPrepare;

            HasNestedAdditionsOrModifications = digestOverChildNodes.HasNestedAdditionsOrModifications;
            HasNestedFutureRescanRequest = digestOverChildNodes.HasNestedFutureRescanRequest || (data.WorkflowState == WorkflowState.FutureRescanRequested);
            HasNestedImmediateRescanRequest = digestOverChildNodes.HasNestedImmediateRescanRequest || (data.WorkflowState == WorkflowState.ImmediateRescanRequested);

            FileCount = digestOverChildNodes.FileCount;
            FileBytes = digestOverChildNodes.FileBytes;
            FileReuseClientSourceCount = digestOverChildNodes.FileReuseClientSourceCount;
            FileReuseClientDestinationCount = digestOverChildNodes.FileReuseClientDestinationCount;
            FileReuseServerSourceCount = digestOverChildNodes.FileReuseServerSourceCount;
            FileReuseServerDestinationCount = digestOverChildNodes.FileReuseServerDestinationCount;
            // Any non-Insync child status collapses to Syncing, so this step yields only Insync or
            // Syncing.
            SyncStatus = FileSystemItemSyncStatus.Insync != digestOverChildNodes.SyncStatus ? FileSystemItemSyncStatus.Syncing : FileSystemItemSyncStatus.Insync;

            SyncAction = null;

            // A sync action is built only when the node is in UseSyncAction and no unverified node
            // lies at or below it, or the subtree is explicitly excluded; otherwise SyncAction
            // stays null. SyncMatrix receives the children's change flag before this node's own
            // action is folded in.
            if ((data.WorkflowState == WorkflowState.UseSyncAction) && !DistanceToUnverifiedNode.HasValue)
            {
                var matrix = new SyncMatrix(data.ArchiveData, data.ClientScanNode, data.ServerScanNode, digestOverChildNodes.HasNestedAdditionsOrModifications);
                SyncAction = matrix.CreateAction();
                // Any phase other than None makes this node the nearest required action (distance
                // 0), adds the action's transfer files and bytes to the subtree totals, counts
                // each reuse flag once and marks the node Syncing. For example, children totalling
                // 3 files plus an action transferring 1 give a FileCount of 4.
                if (SyncAction.SyncPhase != SyncPhase.None)
                {
                    DistanceToRequiredSyncAction = 0;

                    FileCount += SyncAction.TransferFileCount;
                    FileBytes += SyncAction.TransferFileBytes;
                    if ((SyncAction.FileReuseFlags & FileReuseFlags.ClientSource) != FileReuseFlags.None)
                    {
                        ++FileReuseClientSourceCount;
                    }
                    if ((SyncAction.FileReuseFlags & FileReuseFlags.ClientDestination) != FileReuseFlags.None)
                    {
                        ++FileReuseClientDestinationCount;
                    }
                    if ((SyncAction.FileReuseFlags & FileReuseFlags.ServerSource) != FileReuseFlags.None)
                    {
                        ++FileReuseServerSourceCount;
                    }
                    if ((SyncAction.FileReuseFlags & FileReuseFlags.ServerDestination) != FileReuseFlags.None)
                    {
                        ++FileReuseServerDestinationCount;
                    }
                    SyncStatus = FileSystemItemSyncStatus.Syncing;
                }

                // The ArchiveRework and DirectoryPrepare phases also set their own distances to 0,
                // on top of DistanceToRequiredSyncAction.
                if (SyncAction.SyncPhase == SyncPhase.ArchiveRework)
                {
                    DistanceToArchiveRework = 0;
                }
                if (SyncAction.SyncPhase == SyncPhase.DirectoryPrepare)
                {
                    DistanceToDirectoryPrepare = 0;
                }

                HasNestedAdditionsOrModifications |= SyncAction.IsAdditionOrModification;
            }
        }

        /// <summary>
        /// Each distance becomes the smallest non-null child value, the flags are ORed, the counts
        /// and bytes are summed, and any non-Insync child makes the result Syncing. With no
        /// children, every distance stays null, every count is 0 and the status is Insync.
        /// </summary>
        public JoinedDigest(IEnumerable<IJoinedDigest> childNodeTotalDigestValues)
        {
            SyncStatus = FileSystemItemSyncStatus.Insync;
            foreach (var childNodeTotalDigestValue in childNodeTotalDigestValues)
            {
                if ((childNodeTotalDigestValue.DistanceToUnverifiedNode != null) && ((DistanceToUnverifiedNode == null) || (childNodeTotalDigestValue.DistanceToUnverifiedNode < DistanceToUnverifiedNode)))
                {
                    DistanceToUnverifiedNode = childNodeTotalDigestValue.DistanceToUnverifiedNode;
                }
                if ((childNodeTotalDigestValue.DistanceToRequiredSyncAction != null) && ((DistanceToRequiredSyncAction == null) || (childNodeTotalDigestValue.DistanceToRequiredSyncAction < DistanceToRequiredSyncAction)))
                {
                    DistanceToRequiredSyncAction = childNodeTotalDigestValue.DistanceToRequiredSyncAction;
                }
                if ((childNodeTotalDigestValue.DistanceToArchiveRework != null) && ((DistanceToArchiveRework == null) || (childNodeTotalDigestValue.DistanceToArchiveRework < DistanceToArchiveRework)))
                {
                    DistanceToArchiveRework = childNodeTotalDigestValue.DistanceToArchiveRework;
                }
                if ((childNodeTotalDigestValue.DistanceToDirectoryPrepare != null) && ((DistanceToDirectoryPrepare == null) || (childNodeTotalDigestValue.DistanceToDirectoryPrepare < DistanceToDirectoryPrepare)))
                {
                    DistanceToDirectoryPrepare = childNodeTotalDigestValue.DistanceToDirectoryPrepare;
                }

                if (childNodeTotalDigestValue.HasNestedAdditionsOrModifications)
                {
                    HasNestedAdditionsOrModifications = true;
                }
                if (childNodeTotalDigestValue.HasNestedFutureRescanRequest)
                {
                    HasNestedFutureRescanRequest = true;
                }
                if (childNodeTotalDigestValue.HasNestedImmediateRescanRequest)
                {
                    HasNestedImmediateRescanRequest = true;
                }

                FileCount += childNodeTotalDigestValue.FileCount;
                FileBytes += childNodeTotalDigestValue.FileBytes;
                FileReuseClientSourceCount += childNodeTotalDigestValue.FileReuseClientSourceCount;
                FileReuseClientDestinationCount += childNodeTotalDigestValue.FileReuseClientDestinationCount;
                FileReuseServerSourceCount += childNodeTotalDigestValue.FileReuseServerSourceCount;
                FileReuseServerDestinationCount += childNodeTotalDigestValue.FileReuseServerDestinationCount;
                if (FileSystemItemSyncStatus.Insync != childNodeTotalDigestValue.SyncStatus)
                {
                    SyncStatus = FileSystemItemSyncStatus.Syncing;
                }
            }

            // This adds the one level between this node and its children. For example, children
            // with DistanceToRequiredSyncAction 3, null and 0 give a minimum of 0, which is stored
            // here as 1. A null distance stays null.
            if (DistanceToUnverifiedNode != null)
            {
                DistanceToUnverifiedNode += 1;
            }
            if (DistanceToRequiredSyncAction != null)
            {
                DistanceToRequiredSyncAction += 1;
            }
            if (DistanceToArchiveRework != null)
            {
                DistanceToArchiveRework += 1;
            }
            if (DistanceToDirectoryPrepare != null)
            {
                DistanceToDirectoryPrepare += 1;
            }
        }

        /// <summary>
        /// Only the constructors set these properties, so a digest never changes after it is
        /// constructed.
        /// </summary>
        public uint? DistanceToUnverifiedNode { get; private set; }
        public ISyncAction SyncAction { get; private set; }
        public uint? DistanceToRequiredSyncAction { get; private set; }
        public uint? DistanceToArchiveRework { get; private set; }
        public uint? DistanceToDirectoryPrepare { get; private set; }
        public bool HasNestedAdditionsOrModifications { get; private set; }
        public bool HasNestedFutureRescanRequest { get; private set; }
        public bool HasNestedImmediateRescanRequest { get; private set; }
        public int FileCount { get; private set; }
        public long FileBytes { get; private set; }
        public int FileReuseClientSourceCount { get; private set; }
        public int FileReuseClientDestinationCount { get; private set; }
        public int FileReuseServerSourceCount { get; private set; }
        public int FileReuseServerDestinationCount { get; private set; }
        public FileSystemItemSyncStatus SyncStatus { get; private set; }
    }
}
