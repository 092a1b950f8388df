/*
 * Sets up an automatic rename on the server side. The action runs in DirectoryPrepare, reports one
 * file sized from the server scan node and counts as an addition. Sync delegates to
 * AutoRenameServerFile.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action.Normal
{

    public class NormalAblankCdirSfile1 : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCdirSfile1(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        public override SyncPhase SyncPhase
        {
            get { return SyncPhase.DirectoryPrepare; }
        }

        /// <summary>
        /// One file is counted, and TransferFileBytes takes its size from OldServerScanNode, so
        /// that node must be non-null whenever the totals are read.
        /// </summary>
        public override int TransferFileCount
        {
            get { return 1; }
        }

        public override long TransferFileBytes
        {
            get { return OldServerScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike the download and upload cases, no FileReuseFlags override is given here. The
        /// rename helper's result is returned unchanged.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return AutoRenameServerFile(syncActionParams);
        }
    }
}
