/*
 * Sync action whose Sync step calls the inherited MoveClientFileToTrash helper and returns its
 * result unchanged. SyncPhase is not overridden, so the phase comes from AbstractSyncAction, and
 * the constructor only forwards its four arguments and writes a debug trace.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Excluded
{
    public class ExcludedAblankCfile1Sdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExcludedAblankCfile1Sdir(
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
            // Returning the helper's result directly lets the workflow state produced by the trash
            // move decide the next step.
            return MoveClientFileToTrash(syncActionParams);
        }
    }
}
