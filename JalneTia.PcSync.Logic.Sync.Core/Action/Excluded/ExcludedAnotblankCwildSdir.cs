/*
 * Sync action scheduled in the ArchiveRework phase whose Sync touches neither client nor server:
 * it returns a result with no archive data and WorkflowState.UseSyncAction. Construction only
 * forwards the four arguments to AbstractSyncAction and writes a debug trace.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;


namespace JalneTia.PcSync.Logic.Sync.Core.Action.Excluded
{
    public class ExcludedAnotblankCwildSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExcludedAnotblankCwildSdir(
            IArchiveData oldArchiveData, 
            IClientScanNode oldClientScanNode, 
            IServerScanNode oldServerScanNode,
            bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.ArchiveRework; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // Passes null where the archive-rework action for matching files passes an
            // ArchiveData.GetFileInstance value, so no archive data travels with this result.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);
        }
    }
}
