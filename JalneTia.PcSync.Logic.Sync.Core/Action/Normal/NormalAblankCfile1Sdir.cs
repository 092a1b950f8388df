/*
 * Sets up an automatic rename of the client file. The action runs in DirectoryPrepare, counts one
 * file sized from the client scan node and counts as an addition. Sync hands off to
 * AutoRenameClientFile.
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

    public class NormalAblankCfile1Sdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCfile1Sdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.DirectoryPrepare; }

        }

        /// <summary>
        /// The byte total follows the client node here. That is the reverse of
        /// NormalAblankCdirSfile1, which calls AutoRenameServerFile and reads the server node's
        /// size.
        /// </summary>
        public override int TransferFileCount
        {
            get { return 1; }
        }

        public override long TransferFileBytes
        {
            get { return OldClientScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        /// <summary>
        /// NormalAblankCfile1Sfile2Sh uses the same AutoRenameClientFile helper, but it reports two
        /// files and leaves its phase to the base class.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return AutoRenameClientFile(syncActionParams);
        }
    }
}
