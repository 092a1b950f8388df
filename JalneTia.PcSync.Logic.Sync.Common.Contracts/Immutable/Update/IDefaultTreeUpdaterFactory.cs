/*
 * Builds a tree updater for the tree under a given root.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    public interface IDefaultTreeUpdaterFactory<TNode>
    {
        ITreeUpdater<TNode> Create(TNode root);
    }
}
