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
    /// Client directory exists, server file exists, in previous sync the client directory was already synchronized 
    /// (first sync assumed to be synchronized)
    /// </summary>
    public class NormalAdirCdirSfile1 : AbstractSyncAction
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        ///  No argument checks here, they are made in the base class
        /// </summary>
        public NormalAdirCdirSfile1(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications) : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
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
                // This check must match the one in Sync: Presync pairs with the server file
                // rename, Uripsync with trashing the client directory.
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
                // This assumes the server node carries data, as a server file does in this
                // state; the size counts toward the transfer totals even on the branch that only
                // trashes the directory.
                return OldServerScanNode.Data.Size;
            }
        }

        /// <summary>
        /// This is an addition or modification of the server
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
                // Nested changes keep the client directory, so the server file is renamed out of
                // its way rather than overwriting the directory.
                return AutoRenameServerFile(syncActionParams);
            }

            // Without nested changes the client directory is discarded and the server file can
            // take its place.
            return MoveClientDirectoryToTrash(syncActionParams);
        }
    }
}
