/*
 * Performs the tree update and returns the resulting node.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    public interface ITreeUpdater<TNode>
    {
        TNode Update();
    }
}
