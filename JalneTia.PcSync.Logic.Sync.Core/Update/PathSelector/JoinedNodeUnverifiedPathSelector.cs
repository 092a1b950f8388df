/*
 * Feeds the base distance-driven path selector each node's DistanceToUnverifiedNode, where 0 marks
 * a ScanUnverified node and null marks a subtree without one.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathSelector
{
    using PcSync.Logic.Sync.Common.Contracts;
    using PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
    using PcSync.Logic.Sync.Core.Contracts.Node;

    public class JoinedNodeUnverifiedPathSelector : AbstractPathSelectorByDistance<IJoinedNode>
    {
        public JoinedNodeUnverifiedPathSelector(IJoinedNode oldRoot) : base(oldRoot, false)
        {
        }

        protected override uint? GetDistanceToTargetNode(IJoinedNode node)
        {
            return node.TotalDigest.DistanceToUnverifiedNode;
        }
    }
}
