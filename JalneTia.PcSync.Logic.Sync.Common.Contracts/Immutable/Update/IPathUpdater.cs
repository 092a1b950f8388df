/*
 * Performs the path update and returns the resulting node.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    public interface IPathUpdater<TNode>
    {
        TNode Update();
    }
}
