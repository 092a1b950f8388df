/*
 * Creates a new JoinedNodeUnverifiedPathSelector for the given joined tree root on every call.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathSelector
{
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;

    public class JoinedNodeUnverifiedPathSelectorFactory : IJoinedNodeUnverifiedPathSelectorFactory
    {
        public IPathSelector<IJoinedNode> Create(IJoinedNode root)
        {
            return new JoinedNodeUnverifiedPathSelector(root);
        }
    }
}
