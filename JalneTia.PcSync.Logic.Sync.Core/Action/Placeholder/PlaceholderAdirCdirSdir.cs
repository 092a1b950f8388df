/*
 * A placeholder for a case where Sync is not expected to run. Construction logs a debug marker,
 * and any Sync call throws.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Placeholder
{

    public class PlaceholderAdirCdirSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public PlaceholderAdirCdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            // Reported as no phase, since Sync never does any work.
            get { return SyncPhase.None; }
        }

        /// <summary>
        /// Throws InvalidOperationException with the same message as NormalAblankCblankSblank.
        /// Callers must route around this action rather than invoke it.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            throw new System.InvalidOperationException("no sync action expected here");
        }
    }
}
