/*
 * Owns the processor's SyncProcessorState and its abort forwarder. Transition methods cover
 * starting, started, stopping and stopped. Every ChangeTo method except ChangeToStopped returns a
 * bool, as InitSingleSession does, and ChangeToStopping takes a StopResult.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncProcessorStateController
    {
        IAbortForwarder AbortForwarder { get; }
        SyncProcessorState State { get; }

        bool InitSingleSession();
        bool ChangeToStarting();
        bool ChangeToStarted();
        bool ChangeToStopping(StopResult stopResult);
        void ChangeToStopped();
        void ChangeIsStartingBlocked(bool newValue);
        void ChangeIsConnected(bool newValue);
        void ChangeBalancedState(bool newValue);
        void ChangeTransferInfo(TransferInfo newValue);
    }
}
