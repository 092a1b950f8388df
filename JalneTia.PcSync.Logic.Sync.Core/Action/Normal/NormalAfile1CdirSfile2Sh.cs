using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server file exists but not synchronized, server contains exact same data. We don't know whether client has already modified this file 
    /// or not(assumed so)
    /// </summary>
    public class NormalAfile1CdirSfile2Sh : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CdirSfile2Sh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// Inform the server that we know the file is the same
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // Noop; the equality already known is not reported to the server.
                return SyncPhase.ArchiveRework;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
                        
            // pretend we didn't know that Nsh is the same. We don't want to see the Nsh.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);            
        }
    }
}
