namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;

    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

    /// <summary>
    /// Implements ISyncStatusNotifier.
    /// </summary>
    public class SyncStatusNotifier : ISyncStatusNotifier
    {
        private readonly IShellExtensionRequestsHelper shellExtensionRequestsHelper;
        private IJoinedNode oldRootNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncStatusNotifier"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// shellExtensionRequestsHelper must not be null
        /// </exception>
        /// <param name="shellExtensionRequestsHelper">
        /// The shell extension requests helper.
        /// </param>
        public SyncStatusNotifier(IShellExtensionRequestsHelper shellExtensionRequestsHelper)
        {
            if (shellExtensionRequestsHelper == null)
            {
                throw new ArgumentNullException("shellExtensionRequestsHelper");
            }

            this.shellExtensionRequestsHelper = shellExtensionRequestsHelper;
            this.oldRootNode = null;
        }

        /// <summary>
        /// Occurs when sync status should be notified.
        /// </summary>
        /// <param name="rootNode">
        /// The root node of the file system tree.
        /// </param>
        public void Notify(IJoinedNode rootNode)
        {
            // Compares references only, so the shell extension is called again for every new tree
            // object, even one with the same content.
            if (this.oldRootNode != null && this.oldRootNode == rootNode)
            {
                return;
            }

            // The last root node is kept alive until the next call.
            this.oldRootNode = rootNode;
            this.shellExtensionRequestsHelper.HandleJoinedTreeSnapshotEvent(rootNode);
        }
    }
}
