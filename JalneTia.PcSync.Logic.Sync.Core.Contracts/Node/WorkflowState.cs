/*
 * Gives a node's step in the workflow; both SyncActionResult and IJoinedData carry this value.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Node
{
    public enum WorkflowState
    {
        ScanUnverified,
        UseSyncAction,
        FutureRescanRequested,
        ImmediateRescanRequested
    }
}
