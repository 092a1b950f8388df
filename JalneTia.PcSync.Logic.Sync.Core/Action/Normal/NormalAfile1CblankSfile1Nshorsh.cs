using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server is file exists bug not synchronized with client file and contains exact same data. This
    /// may happen since we don't cache modifications at the client. This may happen if different Pcs have equal contents
    /// and synced to the same adab.
    /// </summary>
    public class NormalAfile1CblankSfile1Nshorsh : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1CblankSfile1Nshorsh(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// The server file was created since we don't cache modifications at the client. This may happen if different Pcs have equal 
        /// contents and synced to the same adab.
        /// </summary>
        public override FileReuseFlags FileReuseFlags
        {
            get
            {
                // The server file is reused as a modified file; no phase is overridden here, so
                // the base class decides when Sync runs.
                return FileReuseFlags.ServerSource;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            // remove the server file
            return MoveServerResourceToTrash(syncActionParams);
        }
    }
}
