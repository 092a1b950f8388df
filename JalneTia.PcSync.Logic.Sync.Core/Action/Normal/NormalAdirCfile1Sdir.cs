using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{
    /// <summary>
    /// Client directory exists, server directory exists, in previous sync the client directory was already synchronized 
    /// (first sync assumed to be synchronized)
    /// </summary>
    public class NormalAdirCfile1Sdir : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAdirCfile1Sdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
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
                // Kept in step with Sync: Presync goes with renaming the client file, Uripsync
                // with trashing the server directory.
                if (HasNestedAdditionsOrModifications)
                {
                    return SyncPhase.DirectoryPrepare;
                }

                return SyncPhase.Other;
            }
        }
        
        /// <summary>Gets the transfer file count.</summary>
        public override int TransferFileCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>Gets the transfer file bytes.</summary>
        public override long TransferFileBytes
        {
            get
            {
                // The count and size come from the client file, since it is that file that is
                // transferred; this assumes the client node carries data.
                return OldClientScanNode.Data.Size;
            }
        }


        /// <summary>
        /// This is an addition or modification of the client
        /// </summary>
        public override bool IsAdditionOrModification
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>Syncs the node according to the evaluated action (this method must not be called directly).</summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            
            if (HasNestedAdditionsOrModifications)
            {
                // Nested additions or modifications keep the server directory, so the client file
                // is renamed out of its way.
                return AutoRenameClientFile(syncActionParams);
            }

            // Without nested changes the server directory is removed and the client file stays.
            return MoveServerResourceToTrash(syncActionParams);
        }
    }
}
