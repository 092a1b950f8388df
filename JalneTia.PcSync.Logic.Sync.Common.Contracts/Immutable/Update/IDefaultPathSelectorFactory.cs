/*
 * Builds a path selector starting from a given root node.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    public interface IDefaultPathSelectorFactory<TNode>
    {
        IPathSelector<TNode> Create(TNode root);
    }
}
