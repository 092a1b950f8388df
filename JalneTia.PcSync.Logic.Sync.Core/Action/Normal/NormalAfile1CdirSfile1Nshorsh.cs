using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server file exists but not synchronized, server contains exact same data. This may happen since we 
    /// don't cache modifications at the client. This may happen if different Pcs have equal contents and synced to the same Adab.
    /// </summary>
    public class NormalAfile1CdirSfile1Nshorsh : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CdirSfile1Nshorsh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// The server file was created since we don't cache modifications at the client. This may happen if different Pcs have equal 
        /// contents and synced to the same adab, replace the server file by using our client file.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // Presync so the server file is cleared before the client file is sent as new.
                return SyncPhase.DirectoryPrepare;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            // remove the server file (our client file contains the newer version)
            MoveServerResourceToTrash(syncActionParams);
            
            // pretend this is a new file
            return new SyncActionResult(null, WorkflowState.ImmediateRescanRequested);            
        }
    }
}
