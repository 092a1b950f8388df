/*
 * Sync action that SyncMatrix builds when the server node is implicitly excluded and there is
 * neither archive data nor a client node. It counts as an addition or modification, and its Sync
 * hands all the work to the base class's CreateClientDirectory.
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
    public class PlaceholderAblankCblankSdir : AbstractSyncAction
    {
        #region --Attributes (private)--

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
        #region --Constructors (public)--

        public PlaceholderAblankCblankSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode,
            IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        #endregion
        #region --Properties (public)--

        /// <summary>
        /// Always true for this case, whatever hasNestedAdditionsOrModifications value the
        /// constructor received; that value is only forwarded to the base class.
        /// </summary>
        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        #endregion
        #region --Methods (public)--

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");

            return CreateClientDirectory(syncActionParams);
        }

        #endregion
    }
}
