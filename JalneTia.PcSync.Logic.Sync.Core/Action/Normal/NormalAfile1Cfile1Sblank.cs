using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client file exists, server is blank (either not existent or deleted before), in previous sync the client file 
    /// was already synchronized (assumed for the first sync)
    /// </summary>
    public class NormalAfile1Cfile1Sblank : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAfile1Cfile1Sblank(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        ///  We don't cache modifications at the client. This is the normal case where a file is modified at the 
        ///  server and the re-modified by the client (we send modifications by utilitizing the file from a previous sync. 
        ///  (If blank it's really an addition at the server.)) and the back again.
        /// </summary>
        public override FileReuseFlags FileReuseFlags
        {
            get
            {
                // The client file is reused as a cached file; no phase is overridden, so the base
                // class decides when Sync runs.
                return FileReuseFlags.ClientSource;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            
            // remove the client file. We cannot cache any modifications since we don't have enough information in the client.
            return MoveClientFileToTrash(syncActionParams);
        }
    }
}
