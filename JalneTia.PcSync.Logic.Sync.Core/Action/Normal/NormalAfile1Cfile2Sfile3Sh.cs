/*
 * Sync action in the ArchiveRework phase that does no copying, moving or deleting; Sync returns
 * WorkflowState.UseSyncAction with null archive data. It reports no transfer work of its own,
 * leaving TransferFileCount, TransferFileBytes and IsAdditionOrModification to AbstractSyncAction.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile2Sfile3Sh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile2Sfile3Sh(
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
            // The scan nodes and syncActionParams are ignored, so the result is the same for every
            // input.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);
        }
    }
}
