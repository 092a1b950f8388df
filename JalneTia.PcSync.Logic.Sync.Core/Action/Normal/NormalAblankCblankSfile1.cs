/*
 * Sets up a single-file download. It reports one file whose size comes from the server scan node
 * and marks the client as the reuse destination through FileReuseFlags. Sync delegates to
 * DownloadMissingFile, and SyncPhase is left to the base class.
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

    public class NormalAblankCblankSfile1 : AbstractSyncAction
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NormalAblankCblankSfile1(IArchiveData oldArchiveData, IClientScanNode oldClientScanNode, IServerScanNode oldServerScanNode, bool hasNestedAdditionsOrModifications)
            : base(oldArchiveData, oldClientScanNode, oldServerScanNode, hasNestedAdditionsOrModifications)
        {
            Logger.Debug("+++");
        }

        /// <summary>
        /// ClientDestination mirrors NormalAblankCfile1Sblank, which marks ServerDestination for
        /// its upload.
        /// </summary>
        public override FileReuseFlags FileReuseFlags
        {
            get { return FileReuseFlags.ClientDestination; }
        }

        public override int TransferFileCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The byte total equals one file's Size. For example, a 4096-byte server file yields 4096
        /// next to a TransferFileCount of 1. A null OldServerScanNode makes this getter throw
        /// NullReferenceException.
        /// </summary>
        public override long TransferFileBytes
        {
            // This assumes the remote node carries data; for this case it is a file.
            get { return OldServerScanNode.Data.Size; }
        }

        public override bool IsAdditionOrModification
        {
            get { return true; }
        }

        /// <summary>
        /// Returns DownloadMissingFile's result directly, with no extra work before or after the
        /// call.
        /// </summary>
        public override SyncActionResult Sync(SyncActionParams syncActionParams)
        {
            Logger.Debug("+++");
            return DownloadMissingFile(syncActionParams);
        }
    }
}
