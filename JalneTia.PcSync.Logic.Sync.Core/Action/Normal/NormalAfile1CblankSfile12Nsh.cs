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
    /// this file before or not, no already sent dat file on the server
    /// </summary>
    public class NormalAfile1CblankSfile12Nsh : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CblankSfile12Nsh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// Inform the server that this is a new file and not a modification of the file. The semantics is equal to a modification.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // Noop even though the server state is new; the node is closed as it stands.
                return SyncPhase.ArchiveRework;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            // historical: "pretend this is a new file, although it is not." That is not a problem since any regular modification works like a new file.
            return new SyncActionResult(null, WorkflowState.UseSyncAction);            
        }
    }
}
