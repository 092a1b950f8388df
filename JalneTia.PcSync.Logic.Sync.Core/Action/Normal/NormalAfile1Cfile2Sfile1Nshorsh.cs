/*
 * Upload action: Sync delegates to the inherited UploadAndOverwriteFile helper and returns its
 * result, and the action flags itself as an addition or modification. It reports one file to
 * transfer, sized from the client scan node rather than the server node, and keeps the default
 * SyncPhase of AbstractSyncAction.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile2Sfile1Nshorsh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile2Sfile1Nshorsh(
            IArchiveData oldArchiveData, 
            IClientScanNode oldClientScanNode, 
            IServerScanNode oldServerScanNode,
            bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override int TransferFileCount
        {
            get { return 1; }
        }

        public override long TransferFileBytes
        {
            // Requires OldClientScanNode to be set; a 2,048-byte client file makes this return
            // 2048, whatever the size of the server copy.
            get { return OldClientScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return UploadAndOverwriteFile(syncActionParams);
        }
    }
}
