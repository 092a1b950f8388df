/*
 * Runs sync work through a single parameterless Work call; its inputs come from elsewhere.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncWorker
    {
        void Work();
    }
}
