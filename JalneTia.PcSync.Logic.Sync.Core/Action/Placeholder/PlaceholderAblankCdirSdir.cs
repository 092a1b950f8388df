/*
 * Sync action that SyncMatrix builds when the server node is implicitly excluded, there is no
 * archive data and the client node is a container. It overrides the phase to DirectoryPrepare. Its
 * Sync does no file-system work: it only returns a result holding a directory archive instance
 * from ArchiveData.GetDirInstance() together with WorkflowState.UseSyncAction.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using NLog;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Placeholder
{
    public class PlaceholderAblankCdirSdir : AbstractSyncAction
    {
        #region --Attributes (private)--

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
        #region --Constructors (public)--

        public PlaceholderAblankCdirSdir(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode,
            IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        #endregion
        #region --Properties (public)--

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.DirectoryPrepare; }
        }

        #endregion
        #region --Methods (public)--

        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");

            // The client node is already a container, so the only outcome is a directory archive
            // entry; syncActionParams is not read here.
            return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.UseSyncAction);
        }

        #endregion
    }
}
