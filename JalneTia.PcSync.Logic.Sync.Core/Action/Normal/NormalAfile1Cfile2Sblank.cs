/*
 * Sync action placed in the ArchiveRework phase that performs no file operation on either side and
 * returns no archive data, only WorkflowState.UseSyncAction. Its constructor and Sync each log a
 * debug trace, and the constructor forwards all four arguments to AbstractSyncAction unchanged.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile2Sblank : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile2Sblank(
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
            // The server scan node is never read here, so this action behaves the same whether or
            // not that node is set.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);
        }
    }
}
