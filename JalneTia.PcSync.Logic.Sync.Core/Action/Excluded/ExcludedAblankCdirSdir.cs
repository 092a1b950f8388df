/*
 * Sync action whose Sync step hands all of its work to the inherited MoveClientDirectoryToTrash
 * helper and returns that helper's result as its own. It does not override SyncPhase, so it runs
 * in whatever phase AbstractSyncAction assigns by default.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;


namespace JalneTia.PcSync.Logic.Sync.Core.Action.Excluded
{
    public class ExcludedAblankCdirSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExcludedAblankCdirSdir(
            IArchiveData oldArchiveData, 
            IClientScanNode oldClientScanNode, 
            IServerScanNode oldServerScanNode,
            bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // The result is passed through unchanged, so the workflow state chosen by the helper
            // governs what happens next.
            return MoveClientDirectoryToTrash(syncActionParams);
        }
    }
}
