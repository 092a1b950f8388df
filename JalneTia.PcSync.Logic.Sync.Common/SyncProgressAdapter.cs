namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

    /// <summary>
    /// Implements ISyncProgressNotifier
    /// </summary>
    public class SyncProgressAdapter : ISyncProgressNotifier
    {
        private readonly ISyncProcessorStateController syncProcessorStateController;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncProgressAdapter"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// syncProcessorStateController must not be null
        /// </exception>
        /// <param name="syncProcessorStateController">
        /// The sync processor state controller.
        /// </param>
        public SyncProgressAdapter(ISyncProcessorStateController syncProcessorStateController)
        {
            if (syncProcessorStateController == null)
            {
                throw new ArgumentNullException("syncProcessorStateController");
            }

            this.syncProcessorStateController = syncProcessorStateController;
        }

        /// <summary>
        /// Occurs when sync progress should be notified.
        /// </summary>
        /// <param name="rootNode">
        /// The root node of the file system tree.
        /// </param>
        public void Notify(IJoinedNode rootNode)
        {
            // Only the root node's total file count and byte count are passed on; rootNode must
            // not be null.
            var transferInfo = new TransferInfo(rootNode.TotalDigest.FileCount, rootNode.TotalDigest.FileBytes);
            this.syncProcessorStateController.ChangeTransferInfo(transferInfo);
        }
    }
}
