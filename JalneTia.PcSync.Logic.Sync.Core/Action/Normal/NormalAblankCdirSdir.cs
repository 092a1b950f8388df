/*
 * Records a directory in the archive without calling any client or server helper. In the
 * ArchiveRework phase, Sync builds a SyncActionResult from ArchiveData.GetDirInstance() and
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

    public class NormalAblankCdirSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// ArchiveRework is also the phase of PlaceholderAfile1CdirSdir, whose Sync body is
        /// identical to this one.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.ArchiveRework; }
        }

        /// <summary>
        /// Neither scan node is read, and IsAdditionOrModification and the transfer totals keep
        /// their base values.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.UseSyncAction);
        }
    }
}
