using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server file exists but not synchronized, server state is "new", not clear whether client has modified 
    /// this file before or not
    /// </summary>
    public class NormalAfile1CdirSfile12Nsh : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CdirSfile12Nsh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// Inform the server that we know the files are the equal.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // Noop; the node is closed without any transfer.
                return SyncPhase.ArchiveRework;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            // pretend that we were always synchronized. terminate the Nsh state.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);            
        }
    }
}
