/*
 * Sets up a single-file upload. One file is counted, sized from OldClientScanNode, and the server
 * is marked as the reuse destination. Sync delegates to UploadMissingFile, and SyncPhase is left
 * to the base class.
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

    public class NormalAblankCfile1Sblank : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCfile1Sblank(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// ServerDestination mirrors the ClientDestination flag of the download case
        /// NormalAblankCblankSfile1.
        /// </summary>
        public override FileReuseFlags FileReuseFlags
        {
            get { return FileReuseFlags.ServerDestination; }
        }

        public override int TransferFileCount
        {
            get { return 1; }
        }

        /// <summary>
        /// For example, a 2048-byte client file gives a TransferFileBytes of 2048 with a
        /// TransferFileCount of 1. Reading it with a null OldClientScanNode throws
        /// NullReferenceException.
        /// </summary>
        public override long TransferFileBytes
        {
            get { return OldClientScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return UploadMissingFile(syncActionParams);
        }
    }
}
