/*
 * Picks the next path to update in the server scan tree by ranking nodes on their distance to the
 * nearest unverified node, as reported in each node's total digest; the base class walks the tree
 * with these values.
 */
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathSelector
{
    public class ServerScanUnverifiedPathSelector : AbstractPathSelectorByDistance<IServerScanNode>
    {
        #region Constructors

        public ServerScanUnverifiedPathSelector(IServerScanNode oldRoot) : base(oldRoot, false)
        {
        }

        #endregion Constructors

        #region AbstractPathSelectorByDistance

        /// <summary>
        /// Null means no unverified node lies under this node, which is also what ends a pass in
        /// the scanner.
        /// </summary>
        protected override uint? GetDistanceToTargetNode(IServerScanNode node)
        {
            return node.TotalDigest.DistanceToUnverifiedNode;
        }

        #endregion AbstractPathSelectorByDistance
    }
}
