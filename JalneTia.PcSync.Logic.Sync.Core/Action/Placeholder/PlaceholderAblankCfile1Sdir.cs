/*
 * Sync action that SyncMatrix builds when the server node is implicitly excluded, there is no
 * archive data and the client node is not a container. It counts as an addition or modification,
 * and its Sync hands all the work to the base class's MoveClientFileToTrash.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using NLog;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Placeholder
{
    public class PlaceholderAblankCfile1Sdir : AbstractSyncAction
    {
        #region --Attributes (private)--

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
        #region --Constructors (public)--

        public PlaceholderAblankCfile1Sdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode,
            IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        #endregion
        #region --Properties (public)--

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        #endregion
        #region --Methods (public)--

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");

            // The directory-client case only records a directory entry, but here the non-container
            // client entry is moved to trash instead.
            return MoveClientFileToTrash(syncActionParams);
        }

        #endregion
    }
}
