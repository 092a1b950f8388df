using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task
{
    /// <summary>
    /// Implements <see cref="ITask " />.
    /// </summary>
    public abstract class AbstractTask : ITask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractTask"/> class.
        /// </summary>
        /// <param name="sourcePath">The <see cref="NodePath"/> to the source node.</param>
        /// <param name="destinationPath">The <see cref="NodePath"/> to the destination node.</param>
        /// <param name="nodePathSelectorFactory">See <see cref="INodePathSelectorFactory{TNode}"/>.</param>
        /// <param name="syncResultPathUpdaterFactory">See <see cref="ISyncResultPathUpdaterFactory"/>.</param>
        protected AbstractTask(
            NodePath sourcePath,
            NodePath destinationPath,
            INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory,
            ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory)
        {
            if (sourcePath == null)
            {
                throw new ArgumentNullException("sourcePath");
            }

            if (destinationPath == null)
            {
                throw new ArgumentNullException("destinationPath");
            }

            if (nodePathSelectorFactory == null)
            {
                throw new ArgumentNullException("nodePathSelectorFactory");
            }

            if (syncResultPathUpdaterFactory == null)
            {
                throw new ArgumentNullException("syncResultPathUpdaterFactory");
            }

            this.SourcePath = sourcePath;
            this.DestinationPath = destinationPath;
            this.NodePathSelectorFactory = nodePathSelectorFactory;
            this.SyncResultPathUpdaterFactory = syncResultPathUpdaterFactory;

            // Logged at creation, so each task's pair is on record even when its Execute never
            // runs because of an abort.
            Logger.Debug("source: {0}", sourcePath);
            Logger.Debug("destination: {0}", destinationPath);
        }

        /// <inheritdoc/>
        public abstract IJoinedNode Execute(IJoinedNode rootNode);

        /// <summary>
        /// Gets the source <see cref="NodePath"/>.
        /// </summary>
        protected NodePath SourcePath { get; }

        /// <summary>
        /// Gets the destination <see cref="NodePath"/>.
        /// </summary>
        protected NodePath DestinationPath { get; }

        /// <summary>
        /// Gets the <see cref="INodePathSelectorFactory{TNode}"/>.
        /// </summary>
        protected INodePathSelectorFactory<IJoinedNode> NodePathSelectorFactory { get; }

        /// <summary>
        /// Gets the <see cref="ISyncResultPathUpdaterFactory"/>.
        /// </summary>
        protected ISyncResultPathUpdaterFactory SyncResultPathUpdaterFactory { get; }
        
        /// <summary>
        /// Returns the list of <see cref="IJoinedNode"/> for a specific <see cref="NodePath"/>.
        /// </summary>
        /// <param name="rootNode">Current root node.</param>
        /// <returns>The <see cref="IList{IJoinedNode}"/>.</returns>
        protected IList<IJoinedNode> GetSourceNodeList(IJoinedNode rootNode)
        {
            // The selector result is copied into a list so it can be handed on to an updater
            // later.
            return new List<IJoinedNode>(this.NodePathSelectorFactory.Create(rootNode, this.SourcePath).Select());
        }

        /// <summary>
        /// Returns the list of <see cref="IJoinedNode"/> for a specific <see cref="NodePath"/>.
        /// </summary>
        /// <param name="rootNode">Current root node.</param>
        /// <returns>The <see cref="IList{IJoinedNode}"/>.</returns>
        protected IList<IJoinedNode> GetDestinationNodeList(IJoinedNode rootNode)
        {
            return new List<IJoinedNode>(this.NodePathSelectorFactory.Create(rootNode, this.DestinationPath).Select());
        }

        /// <summary>
        /// Reuses the <see cref="IList{IJoinedNode}"/> and updates the destination <see cref="IJoinedNode"/>.
        /// </summary>
        /// <param name="rootNode">Current root node.</param>
        /// <param name="result">See <see cref="SyncActionResult"/>.</param>
        /// <param name="nodeList">The reused <see cref="IList{IJoinedNode}"/>.</param>
        /// <returns>The updated <see cref="IJoinedNode"/>.</returns>
        protected IJoinedNode ReuseListToUpdateDestinationNode(IJoinedNode rootNode, SyncActionResult result, IList<IJoinedNode> nodeList)
        {
            // rootNode is not used; the nodes come from a list selected earlier, which therefore
            // must have been selected from the current tree or the update works on stale nodes.
            var archiveInfoPathUpdater = this.SyncResultPathUpdaterFactory.Create(nodeList, result);
            return archiveInfoPathUpdater.Update();
        }

        /// <summary>
        /// Uses a new <see cref="IList{IJoinedNode}"/> to update the source <see cref="IJoinedNode"/>.
        /// </summary>
        /// <param name="rootNode">Current root node.</param>
        /// <param name="result">See <see cref="SyncActionResult"/>.</param>
        /// <returns>The updated <see cref="IJoinedNode"/>.</returns>
        protected IJoinedNode UseNewListToUpdateSourceNode(IJoinedNode rootNode, SyncActionResult result)
        {
            // Selected again from the given root, so a source update sees changes made to the tree
            // by an earlier destination update.
            var newNodeList = this.GetSourceNodeList(rootNode);
            var syncResultPathUpdater = this.SyncResultPathUpdaterFactory.Create(newNodeList, result);
            return syncResultPathUpdater.Update();
        }
    }
}
