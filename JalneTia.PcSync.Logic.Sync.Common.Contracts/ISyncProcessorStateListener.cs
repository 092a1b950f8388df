/*
 * Callback that receives a new SyncProcessorState snapshot when the processor's state changes.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public interface ISyncProcessorStateListener
    {
        void SyncProcessorStateChanged(SyncProcessorState newState);
    }
}
