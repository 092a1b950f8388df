/*
 * ArchiveRework-phase action whose Sync returns a SyncActionResult with null archive data and
 * WorkflowState.UseSyncAction without touching client files, server files or the scan nodes. Apart
 * from debug logging, the constructor does nothing but pass its arguments to AbstractSyncAction.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile2Sdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile2Sdir(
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
            // The same result is built inline in each of the other ArchiveRework actions that
            // return null, so changing this outcome means changing this class alone rather than a
            // shared helper.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);
        }
    }
}
