/*
 * ArchiveRework-phase sync action with no file transfer: Sync logs a debug trace and returns a
 * SyncActionResult holding null archive data and WorkflowState.UseSyncAction. The constructor
 * passes the archive data, both scan nodes and the nested-changes flag straight to
 * AbstractSyncAction.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile2Sfile2Sh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile2Sfile2Sh(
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
            // Returning ArchiveRework places this action in that phase instead of the one
            // AbstractSyncAction would otherwise report.
            get { return SyncPhase.ArchiveRework; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return new SyncActionResult(null, WorkflowState.UseSyncAction);
        }
    }
}
