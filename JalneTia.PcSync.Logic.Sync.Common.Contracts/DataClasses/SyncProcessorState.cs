/*
 * Snapshot of the sync processor's status: run state, stop result, flags and pending transfer
 * totals. This is the value that ISyncProcessorStateListener.SyncProcessorStateChanged receives.
 * Every property has a private setter and is set only in the constructor, so a snapshot does not
 * change after it is built. Dump writes the snapshot to the class's NLog logger at Debug level.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    using NLog;

    public class SyncProcessorState
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stores every argument as given. stopResult and transferInfo may be null; Dump checks for
        /// that.
        /// </summary>
        public SyncProcessorState(RunState runState, StopResult stopResult, bool isStartingBlocked, bool isConnected, bool isBalanced, TransferInfo transferInfo)
        {
            this.RunState = runState;
            this.StopResult = stopResult;
            this.IsStartingBlocked = isStartingBlocked;
            this.IsConnected = isConnected;
            this.IsBalanced = isBalanced;
            this.TransferInfo = transferInfo;
        }

        public RunState RunState { get; private set; }

        public StopResult StopResult { get; private set; }

        public bool IsStartingBlocked { get; private set; }

        public bool IsConnected { get; private set; }

        public bool IsBalanced { get; private set; }

        public TransferInfo TransferInfo { get; private set; }

        /// <summary>
        /// Logs each value on its own line. The stop result and the transfer totals are skipped
        /// when they are null instead of throwing.
        /// </summary>
        public void Dump()
        {
            Logger.Debug("runState: " + this.RunState);

            if (this.StopResult != null)
            {
                Logger.Debug("stopResult.ResultCode: " + this.StopResult.ResultCode);
                Logger.Debug("stopResult.Path: " + this.StopResult.Path);
            }

            Logger.Debug("isStartingBlocked: " + this.IsStartingBlocked);
            Logger.Debug("isConnected: " + this.IsConnected);
            Logger.Debug("isBalanced: " + this.IsBalanced);

            if (this.TransferInfo != null)
            {
                // The counts come from TransferInfo and are logged as totals.
                Logger.Debug("files total: " + this.TransferInfo.FileCount);
                Logger.Debug("bytes total: " + this.TransferInfo.FileBytes);
            }
        }
    }
}
