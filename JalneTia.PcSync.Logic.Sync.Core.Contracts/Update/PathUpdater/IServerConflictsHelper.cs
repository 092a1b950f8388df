/*
 * Resolves a server conflict; ResolveConflict takes no arguments, so its inputs come through the
 * factory.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater
{
    public interface IServerConflictsHelper
    {
        void ResolveConflict();
    }
}
