using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client directory exists, server is blank (either not existent or deleted before), in previous sync the client directory 
    /// was already synchronized (not counting first sync)
    /// </summary>
    public class NormalAdirCdirSblank : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAdirCdirSblank(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }
        
        /// <summary>
        /// See remarks. Although this is described by more specific cases we have to rely on the detailed info of the
        /// flag. This is why this class is implemented at all.
        /// Specification: The presync phase creates a directory.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get
            {
                // The flag decides both the phase here and the branch in Sync, so the two checks
                // must stay in step; changing one alone would run directory creation outside
                // Presync or trash the client directory in Presync.
                if (HasNestedAdditionsOrModifications)
                {
                    return SyncPhase.DirectoryPrepare;
                }

                return SyncPhase.Other;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            if (HasNestedAdditionsOrModifications)
            {
                // Nested additions or modifications below this directory mean the client directory
                // must stay, so it is recreated on the server in Presync instead of being
                // discarded.
                return CreateServerDirectory(syncActionParams);
            }

            // With nothing new nested inside, the server deletion wins and the client directory
            // goes to the trash in Uripsync.
            return MoveClientDirectoryToTrash(syncActionParams);
        }
    }
}
