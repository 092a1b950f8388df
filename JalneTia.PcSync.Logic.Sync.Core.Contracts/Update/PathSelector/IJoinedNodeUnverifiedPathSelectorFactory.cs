/*
 * Creates a joined-node path selector for a given root, without the distance function the
 * sync-action selector factory takes.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector
{
    public interface IJoinedNodeUnverifiedPathSelectorFactory
    {
        IPathSelector<IJoinedNode> Create(IJoinedNode root);
    }
}
