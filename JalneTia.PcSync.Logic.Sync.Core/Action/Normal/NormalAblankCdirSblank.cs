/*
 * Creates a directory on the server side. The action runs in the DirectoryPrepare phase and counts
 * as an addition or modification, and Sync passes straight through to the inherited
 * CreateServerDirectory helper.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAblankCdirSblank : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCdirSblank(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// Shares DirectoryPrepare with NormalAblankCblankSdir, its counterpart that calls
        /// CreateClientDirectory.
        /// </summary>
        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.DirectoryPrepare; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        /// <summary>
        /// No transfer count or byte total is overridden here. The helper's result is returned as
        /// is.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return CreateServerDirectory(syncActionParams);
        }
    }
}
