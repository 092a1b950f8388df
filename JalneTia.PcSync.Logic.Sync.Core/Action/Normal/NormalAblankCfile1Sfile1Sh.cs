/*
 * Writes a file entry into the archive without calling any transfer helper. In the ArchiveRework
 * phase, Sync builds the entry from the client scan node's Cdash64 and Size and returns it with
 * WorkflowState.UseSyncAction.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAblankCfile1Sfile1Sh : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCfile1Sfile1Sh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.ArchiveRework; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // The same Cdash64 value fills both of the first two arguments to GetFileInstance. The
            // server scan node is not read at all, and OldClientScanNode must be non-null or this
            // line throws.
            return new SyncActionResult(ArchiveData.GetFileInstance(OldClientScanNode.Data.Cdash64,
                OldClientScanNode.Data.Cdash64, OldClientScanNode.Data.Size),
                WorkflowState.UseSyncAction);
        }
    }
}
