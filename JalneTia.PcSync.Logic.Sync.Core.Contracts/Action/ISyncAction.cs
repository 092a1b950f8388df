using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    /// <summary>
    /// One sync step for a single joined node, carrying its phase, reuse flags and transfer size.
    /// </summary>
    public interface ISyncAction
    {
        SyncPhase SyncPhase { get; }
        FileReuseFlags FileReuseFlags { get; }
        int TransferFileCount { get; }
        long TransferFileBytes { get; }
        bool IsAdditionOrModification { get; }
        /// <summary>
        /// Client and server access arrive only through the params on each call, matching the rule
        /// below that actions keep neither.
        /// </summary>
        SyncActionResult Sync(SyncActionParams syncActionParams);

        // never save client or server access in the action
        // never save args in the action
    }
}
