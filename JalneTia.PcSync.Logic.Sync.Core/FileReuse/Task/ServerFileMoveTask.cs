/*
 * Moves a file on the server into another folder and records the move in the joined node tree.
 * Execute builds a server resource from the server scan of the source file. It builds a second
 * resource from the destination's parent folder and asks the server to move the first into the
 * second. It then updates the destination entry, then the source entry, each time carrying the
 * returned root forward.
 */
using System;

using NLog;

using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update;
using JalneTia.PcSync.Logic.Sync.Core.Update;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    public class ServerFileMoveTask : AbstractTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerOperations serverOperations;

        public ServerFileMoveTask(
            NodePath sourcePath
            , NodePath destinationPath
            , INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory
            , ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory
            , IServerOperations serverOperations)
            : base(sourcePath, destinationPath, nodePathSelectorFactory, syncResultPathUpdaterFactory)
        {
            // A null server operations object fails construction with ArgumentNullException.
            if (serverOperations == null)
            {
                throw new ArgumentNullException("serverOperations");
            }
            this.serverOperations = serverOperations;
        }

        public override IJoinedNode Execute(IJoinedNode rootNode)
        {
            Logger.Debug("+++");
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            var context = new Context(SourcePath.ToString());

            // Get the source node
            var nodeList = GetSourceNodeList(rootNode);
            var sourceNode = nodeList[nodeList.Count - 1];
            var node = sourceNode.Data.ServerScanNode.Data;
            // The resource is identified by the type and id from the server scan of the source
            // node, the last entry in the source list.
            var resource = new Resource(node.ResourceType, node.ResourceId);

            // Get the destination node
            var destinationNodeList = GetDestinationNodeList(rootNode);
            // Indexing at Count - 2 picks the parent of the destination entry, the folder the file
            // moves into; the list therefore needs at least two nodes.
            var destinationNode = destinationNodeList[destinationNodeList.Count - 2];
            var destinationNodeData = destinationNode.Data.ServerScanNode.Data;
            var destinationResource = new Resource(destinationNodeData.ResourceType, destinationNodeData.ResourceId);

            // The source's meta etag from the server scan is sent with the move request.
            serverOperations.MoveResourceIfNotChanged(context, resource, node.MetaEtag, destinationResource);

            // Update data
            var newDestinationActionResult = new SyncActionResult(ArchiveData.GetFileInstance(sourceNode.Data.ArchiveData.ContentEtag, sourceNode.Data.ArchiveData.Cdash64, sourceNode.Data.ArchiveData.Size), WorkflowState.FutureRescanRequested);
            // The destination inherits the source's content etag, Cdash64 and size, since the
            // content is unchanged by the move, and is marked for a future rescan.
            rootNode = ReuseListToUpdateDestinationNode(rootNode, newDestinationActionResult, destinationNodeList);
            var newSourceActionResult = new SyncActionResult(null, WorkflowState.FutureRescanRequested);
            // Applied to the root returned by the destination update, so both changes end up in
            // the returned tree; the source keeps no archive data.
            rootNode = UseNewListToUpdateSourceNode(rootNode, newSourceActionResult);

            Logger.Debug("---");

            return rootNode;
        }
    }
}
