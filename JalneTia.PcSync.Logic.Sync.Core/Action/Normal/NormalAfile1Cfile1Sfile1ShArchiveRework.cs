/*
 * Sync action in the ArchiveRework phase that changes no files itself. Instead it returns a fresh
 * archive file instance built from the client scan node, together with
 * WorkflowState.UseSyncAction.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile1Sfile1ShArchiveRework : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile1Sfile1ShArchiveRework(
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
            // Passes the client node's Cdash64 value as both of the first two arguments and its
            // Size as the third; for a 500-byte client file the instance receives Cdash64, Cdash64
            // and 500. The server node is not consulted.
            return new SyncActionResult(ArchiveData.GetFileInstance(OldClientScanNode.Data.Cdash64, OldClientScanNode.Data.Cdash64, OldClientScanNode.Data.Size), WorkflowState.UseSyncAction);
        }
    }
}
