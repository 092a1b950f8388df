/*
 * Sync action run in the DirectoryPrepare phase that calls the inherited MoveClientFileToTrash
 * helper and then asks for an immediate rescan. Unlike the trash actions that return the helper's
 * result directly, it discards that result and always reports
 * WorkflowState.ImmediateRescanRequested with no archive data.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    public class NormalAfile1Cfile1Sdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAfile1Cfile1Sdir(
            IArchiveData oldArchiveData, 
            IClientScanNode oldClientScanNode, 
            IServerScanNode oldServerScanNode,
            bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.DirectoryPrepare; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // The helper's return value is ignored; only its side effect counts, and the fixed
            // result below replaces whatever state it produced.
            MoveClientFileToTrash(syncActionParams);
            return new SyncActionResult(null, WorkflowState.ImmediateRescanRequested);
        }
    }
}
