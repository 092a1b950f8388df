/*
 * Downloads the server's file and may rename the existing one. One file is counted, sized from the
 * server scan node, and the change counts as an addition. Sync delegates to
 * DownloadAndPossiblyRenameExistingFile.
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

    public class NormalAblankCfile1Sfile12Nsh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCfile1Sfile12Nsh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// SyncPhase and FileReuseFlags are not overridden, so both come from the base class.
        /// </summary>
        public override int TransferFileCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Only the server node's size is counted, so a 500-byte server file gives 500 whatever the
        /// client side holds. OldServerScanNode must be non-null when this is read.
        /// </summary>
        public override long TransferFileBytes
        {
            get { return OldServerScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return DownloadAndPossiblyRenameExistingFile(syncActionParams);
        }
    }
}
