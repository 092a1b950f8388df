/*
 * Creates the four file-reuse task kinds: client move, client rename, server move and server
 * rename. Every task receives the same node path selector factory and sync result path updater
 * factory. Client tasks also get the client operations and server tasks the server operations. The
 * source and destination paths are passed through unchanged; which method gets called is decided
 * by the caller.
 */
using System;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Implements <see cref="ITaskFactory" />.
    /// </summary>
    public class TaskFactory : ITaskFactory
    {
        /// <summary>
        /// Shared by every task this factory creates, so all tasks locate their nodes through the
        /// same selector.
        /// </summary>
        private readonly INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory;
        /// <summary>
        /// Shared by every task to build the updaters that write a sync result into the tree.
        /// </summary>
        private readonly ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory;
        /// <summary>
        /// Given only to client tasks.
        /// </summary>
        private readonly IClientOperations clientOperations;
        /// <summary>
        /// Given only to server tasks.
        /// </summary>
        private readonly IServerOperations serverOperations;


        /// <summary>
        /// Initializes a new instance of the <see cref="TaskFactory"/> class.
        /// </summary>
        /// <param name="nodePathSelectorFactory">See <see cref="INodePathSelectorFactory{TNode}"/>.</param>
        /// <param name="syncResultPathUpdaterFactory">See <see cref="ISyncResultPathUpdaterFactory"/>.</param>
        /// <param name="clientOperations">Defines the client operations.</param>
        /// <param name="serverOperations">Defines the server operations.</param>
        public TaskFactory(
            INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory,
            ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory,
            IClientOperations clientOperations,
            IServerOperations serverOperations)
        {
            // All four dependencies are required, so a missing one fails here at construction
            // instead of later when a task is created or run.
            if (nodePathSelectorFactory == null)
            {
                throw new ArgumentNullException("nodePathSelectorFactory");
            }

            if (syncResultPathUpdaterFactory == null)
            {
                throw new ArgumentNullException("syncResultPathUpdaterFactory");
            }

            if (clientOperations == null)
            {
                throw new ArgumentNullException("clientOperations");
            }

            if (serverOperations == null)
            {
                throw new ArgumentNullException("serverOperations");
            }

            this.nodePathSelectorFactory = nodePathSelectorFactory;
            this.syncResultPathUpdaterFactory = syncResultPathUpdaterFactory;
            this.clientOperations = clientOperations;
            this.serverOperations = serverOperations;
        }

        /// <inheritdoc/>
        public ITask CreateClientFileMoveTask(NodePath sourcePath, NodePath destinationPath)
        {
            // `TasksComposer` asks for this when source and destination have different parent
            // paths but the same name, e.g. `/a/x.txt` to `/b/x.txt`.
            return new ClientFileMoveTask(
                sourcePath,
                destinationPath,
                this.nodePathSelectorFactory,
                this.syncResultPathUpdaterFactory,
                this.clientOperations);
        }

        /// <inheritdoc/>
        public ITask CreateClientFileRenameTask(NodePath sourcePath, NodePath destinationPath)
        {
            // `TasksComposer` asks for this when both paths share a parent but the names differ,
            // e.g. `/a/x.txt` to `/a/y.txt`.
            return new ClientFileRenameTask(
                sourcePath,
                destinationPath,
                this.nodePathSelectorFactory,
                this.syncResultPathUpdaterFactory,
                this.clientOperations);
        }

        /// <inheritdoc/>
        public ITask CreateServerFileMoveTask(NodePath sourcePath, NodePath destinationPath)
        {
            // Server counterpart of the client move task, carrying the server operations instead
            // of the client ones.
            return new ServerFileMoveTask(
                sourcePath,
                destinationPath,
                this.nodePathSelectorFactory,
                this.syncResultPathUpdaterFactory,
                this.serverOperations);
        }

        /// <inheritdoc/>
        public ITask CreateServerFileRenameTask(NodePath sourcePath, NodePath destinationPath)
        {
            // Server counterpart of the client rename task, chosen for the same parent, different
            // name case.
            return new ServerFileRenameTask(
                sourcePath,
                destinationPath,
                this.nodePathSelectorFactory,
                this.syncResultPathUpdaterFactory,
                this.serverOperations);
        }
    }
}
