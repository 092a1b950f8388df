/*
 * Represents a sync action that must never run: it reports SyncPhase.None and its Sync method
 * throws at once. The constructor passes the archive data, both scan nodes and the nested-changes
 * flag to AbstractSyncAction unchanged and writes a debug trace.
 */
using NLog;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Excluded
{
    public class ExcludedAblankCblankSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExcludedAblankCblankSdir(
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
            get { return SyncPhase.None; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // Throws instead of returning a result, so any caller that schedules this action for
            // work fails with InvalidOperationException rather than silently doing nothing.
            throw new System.InvalidOperationException("no sync action expected here");
        }
    }
}
