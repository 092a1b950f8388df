using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector
{
    /// <summary>
    /// Selects nodes that have an action that should be executed next.
    /// These nodes are always leaves.
    /// Null if no matching node is found without recalculation.
    /// </summary>
    public interface ISyncActionPathSelectorFactory
    {
        /// <summary>
        /// A null getDistance result prunes that subtree, so only leaves holding actions are
        /// reached.
        /// </summary>
        IPathSelector<IJoinedNode> Create(IJoinedNode root, Func<IJoinedNode,uint?> getDistance);
    }
}
