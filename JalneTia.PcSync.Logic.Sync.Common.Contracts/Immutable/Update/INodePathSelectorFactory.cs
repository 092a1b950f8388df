/*
 * Builds a path selector for the node at a NodePath below a root.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public interface INodePathSelectorFactory<TNode>
    {
        IPathSelector<TNode> Create(TNode root, NodePath nodePath);
    }
}
