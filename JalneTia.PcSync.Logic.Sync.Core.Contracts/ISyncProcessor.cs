/*
 * Public control surface of a sync processor. Start and Stop run it, BlockStarting is a separate
 * call, and State reports the current SyncProcessorState.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncProcessor
    {
        SyncProcessorState State { get; }
        void BlockStarting();
        void Start();
        void Stop();
    }
}
