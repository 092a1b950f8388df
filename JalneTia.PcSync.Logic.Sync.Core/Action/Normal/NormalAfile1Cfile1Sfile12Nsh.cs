/*
 * Sync action that counts as an addition or modification and whose Sync delegates to the inherited
 * DownloadAndOverwriteFile helper, returning its result unchanged. It reports exactly one file to
 * transfer, with the byte count read from the server scan node's data. SyncPhase is left as
 * AbstractSyncAction defines it.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile1Sfile12Nsh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile1Sfile12Nsh(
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
            // Reads OldServerScanNode, so that node must be non-null whenever this property is
            // queried; a server file of 1,048,576 bytes yields 1048576 here.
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
