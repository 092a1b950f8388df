/*
 * Download action: Sync hands off to the inherited DownloadAndOverwriteFile helper and returns its
 * result, and the action marks itself as an addition or modification. It reports one file to
 * transfer whose byte count comes from the server scan node, and it keeps the SyncPhase that
 * AbstractSyncAction supplies.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile1Sfile2Sh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile1Sfile2Sh(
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
            // Depends on OldServerScanNode being set; a server file of size 0 still counts as one
            // file but contributes zero bytes.
            get { return OldServerScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return DownloadAndOverwriteFile(syncActionParams);
        }
    }
}
