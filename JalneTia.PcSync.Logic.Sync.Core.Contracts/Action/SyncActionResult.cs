/*
 * Carries what ISyncAction.Sync returns: the archive data and the workflow state produced by the
 * sync. Both are fixed once the constructor has run.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    public class SyncActionResult
    {
        public SyncActionResult(
            IArchiveData     archiveData,
            WorkflowState    workflowState)
        {
            ArchiveData      = archiveData;
            WorkflowState    = workflowState;
        }

        public IArchiveData ArchiveData { get; private set; }
        public WorkflowState WorkflowState { get; private set; }
    }
}
