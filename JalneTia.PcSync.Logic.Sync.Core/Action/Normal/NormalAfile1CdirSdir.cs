using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server directory exists,  
    /// </summary>
    public class NormalAfile1CdirSdir : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// /// Historically this was (on non-first syncs) type Atomic (Uripsync).
        /// But since new architecture the directory stuff (in the variations of the state evaluation) shares this file type to
        /// create new ADBs. We don't want to make individual config's in the case of different PCs that MPC becomes cluttered
        /// with but still want to give a little configuration plan for subsequent syncs and maybe (remote) configuration. We 
        /// can keep this by a "null" handling on PSC side.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // Noop phase, yet Sync still returns an archive entry, so the archive is updated
                // for this node without any transfer.
                return SyncPhase.ArchiveRework;
            }
        }

        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");                        
            
            // historical: dummy uri for subsequent syncs, null meaning create (uri is needed for subsequent syncs)
            // This is introduced to be compatible to the directory operation where empty directories have to be created at PSC as well.
            return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.UseSyncAction);            
        }
    }
}
