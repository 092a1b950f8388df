/*
 * Picks one of two outcomes from the inherited HasNestedAdditionsOrModifications flag. The same
 * flag chooses both the phase and the work, so the two match.
 */
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAdirCblankSdir : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAdirCblankSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            // With the flag true, the phase is DirectoryPrepare, the same as the other
            // CreateClientDirectory case. With the flag false, the phase is SyncPhase.Other.
            get { return HasNestedAdditionsOrModifications ? SyncPhase.DirectoryPrepare : SyncPhase.Other; }
        }

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            // True creates the client directory through CreateClientDirectory, and false goes to
            // MoveServerResourceToTrash. The flag is read separately here and in SyncPhase, so it
            // must not change between the phase query and Sync.
            return HasNestedAdditionsOrModifications ? CreateClientDirectory(syncActionParams) : MoveServerResourceToTrash(syncActionParams);
        }
    }
}
