using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Both directories exist, no sync needed
    /// </summary>
    public class NormalAdirCdirSdir : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAdirCdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get
            {
                // None marks this state as needing no work; Sync is never expected to run for it.
                return SyncPhase.None;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult  Sync(SyncActionParams syncActionParams)
        {
            // Sync throws rather than returning a result, so any change that hands this action to
            // the sync run will fail loudly here.
            Logger.Debug("+++");
            
            // evaluate action should have never returned something like that
            throw new System.InvalidOperationException("no sync action expected here");
        }
    }
}
