/*
 * Produces a sync action; implementations decide which ISyncAction CreateAction returns.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    public interface ISyncMatrix
    {
        ISyncAction CreateAction();
    }
}
