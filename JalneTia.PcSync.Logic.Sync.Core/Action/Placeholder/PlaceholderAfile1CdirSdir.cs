/*
 * A placeholder that only produces archive data. In the ArchiveRework phase, Sync returns a
 * directory instance from ArchiveData.GetDirInstance() with WorkflowState.UseSyncAction.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Placeholder
{

    public class PlaceholderAfile1CdirSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public PlaceholderAfile1CdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.ArchiveRework; }
        }

        /// <summary>
        /// The body is identical to NormalAblankCdirSdir's. No scan node is read and no file-system
        /// helper is called, so the returned archive data is the only output.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.UseSyncAction);
        }
    }
}
