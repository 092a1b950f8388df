/*
 * Creates a directory on the client side. The action reports the DirectoryPrepare phase and counts
 * as an addition or modification, and Sync passes straight through to the inherited
 * CreateClientDirectory helper.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAblankCblankSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCblankSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            // Uses the same phase as NormalAblankCdirSblank, which calls CreateServerDirectory
            // instead.
            get { return SyncPhase.DirectoryPrepare; }
        }

        /// <summary>
        /// Returns true unconditionally. No transfer count or byte total is overridden in this
        /// class.
        /// </summary>
        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // The helper's SyncActionResult is returned unchanged, with no extra work before or
            // after it.
            return CreateClientDirectory(syncActionParams);
        }
    }
}
