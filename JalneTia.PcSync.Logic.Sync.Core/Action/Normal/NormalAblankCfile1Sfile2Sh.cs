/*
 * Reports a two-file transfer and resolves it through AutoRenameClientFile. The count is 2 and the
 * byte total adds the client and server sizes. The change counts as an addition, and SyncPhase is
 * left to the base class.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAblankCfile1Sfile2Sh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCfile1Sfile2Sh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override int TransferFileCount
        {
            get { return 2; }
        }

        /// <summary>
        /// For example, a 1000-byte client file and a 250-byte server file give 1250 bytes. Both
        /// OldClientScanNode and OldServerScanNode must be non-null when this is read.
        /// </summary>
        public override long TransferFileBytes
        {
            get { return OldClientScanNode.Data.Size + OldServerScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        /// <summary>
        /// Uses the same helper as NormalAblankCfile1Sdir, which instead counts only the client
        /// file and runs in DirectoryPrepare.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return AutoRenameClientFile(syncActionParams);
        }
    }
}
