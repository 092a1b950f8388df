/*
 * Runs the sync action stored on a selected joined node and writes its outcome back into the tree.
 * UpdateTargetNode derives a client node path from the nodes along the old path and wraps it, with
 * the client and server operations, in SyncActionParams. It then runs the target digest's
 * SyncAction and stores the returned archive data and workflow state in the node's data.
 * PostProcessParentNode returns each parent on the way back up unchanged.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
    using System;
    using System.Collections.Generic;
    using NLog;
    using PcSync.Logic.Sync.ClientAccess.Contracts;
    using PcSync.Logic.Sync.Common;
    using PcSync.Logic.Sync.Common.Contracts;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
    using PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;
    using PcSync.Logic.Sync.Core.Contracts.Action;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.ServerAccess.Contracts;

    public class SyncActionPathUpdater : AbstractPathUpdater<IJoinedNode>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IClientOperations clientOperations;
        private readonly IServerOperations serverOperations;

        public SyncActionPathUpdater(IEnumerable<IJoinedNode> oldNodes, IClientOperations clientOperations, IServerOperations serverOperations) : base(oldNodes)
        {
            if (clientOperations == null)
            {
                throw new ArgumentNullException("clientOperations");
            }
            if (serverOperations == null)
            {
                throw new ArgumentNullException("serverOperations");
            }

            this.clientOperations = clientOperations;
            this.serverOperations = serverOperations;
        }

        protected override IJoinedNode UpdateTargetNode(IJoinedNode oldTarget)
        {
            var oldJoinedTreePath = new JoinedTreePath(this.OldNodes);
            var nodePath = oldJoinedTreePath.GetClientNodePath();
            Logger.Debug("node path: " + nodePath);
            var syncActionParams = new SyncActionParams(new Context(nodePath.ToString()), oldJoinedTreePath, this.clientOperations, this.serverOperations);
            // The target's digest must hold a SyncAction. JoinedDigest builds one only for nodes
            // in UseSyncAction with no unverified node at or below them.
            var syncActionResult = oldTarget.TotalDigest.SyncAction.Sync(syncActionParams);
            if (syncActionResult == null)
            {
                throw new InvalidOperationException("sync action result must not be null");
            }
            var newTargetData = oldTarget.Data;
            // A value equal to the current one leaves the data instance the same, because each Set
            // method returns the existing instance when nothing differs.
            newTargetData = newTargetData.SetArchiveData(syncActionResult.ArchiveData);
            newTargetData = newTargetData.SetWorkflowState(syncActionResult.WorkflowState);
            return oldTarget.SetData(newTargetData);
        }

        protected override IJoinedNode PostProcessParentNode(IJoinedNode updatedParentNode, IJoinedNode updatedChildNode)
        {
            return updatedParentNode;
        }
    }
}
