/*
 * Steers the distance-based base selector toward the nearest undefined node, using the distance
 * each node's total digest records for its subtree.
 */
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP1305:FieldNamesMustNotUseHungarianNotation",
        Justification = "Reviewed.")]
    public class UndefinedPathSelector : AbstractPathSelectorByDistance<IClientScanNode>
    {
        public UndefinedPathSelector(IClientScanNode oldRoot)
            : base(oldRoot, false)
        {
        }

        /// <summary>
        /// A null distance is passed through as is; for example 0 marks the node itself and 2 a
        /// node two levels down.
        /// </summary>
        protected override uint? GetDistanceToTargetNode(IClientScanNode node)
        {
            return node.TotalDigest.DistanceToUndefinedNode;
        }
    }
}
