/*
 * Renames a file on the server and records the result in the joined node tree. Execute builds a
 * server resource from the server scan of the source file. It reads the new name from the client
 * scan of the destination entry and asks the server to rename the resource. It then updates the
 * destination entry and the source entry in that order, threading each returned root into the next
 * step.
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
    public class ServerFileRenameTask : AbstractTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerOperations serverOperations;

        public ServerFileRenameTask(
            NodePath sourcePath
            , NodePath destinationPath
            , INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory
            , ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory
            , IServerOperations serverOperations)
            : base(sourcePath, destinationPath, nodePathSelectorFactory, syncResultPathUpdaterFactory)
        {
            // Rejecting a null server operations object here keeps Execute free of that check.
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
            // The resource takes the type and id from the server scan of the last node in the
            // source list, the file itself.
            var resource = new Resource(node.ResourceType, node.ResourceId);

            // Get the destination node
            var destinationNodeList = GetDestinationNodeList(rootNode);
            var destinationNode = destinationNodeList[destinationNodeList.Count - 1];
            // The new name comes from the client scan of the destination node, so the server file
            // takes the name already used on the client side; that node must have client scan
            // data.
            var destinationName = destinationNode.Data.ClientScanNode.Data.Name;
            // The meta etag from the server scan of the source is passed along with the resource
            // and the new name.
            serverOperations.RenameResourceIfNotChanged(context, resource, node.MetaEtag, destinationName);

            // Update data

            var newDestinationActionResult = new SyncActionResult(ArchiveData.GetFileInstance(sourceNode.Data.ArchiveData.ContentEtag, sourceNode.Data.ArchiveData.Cdash64, sourceNode.Data.ArchiveData.Size), WorkflowState.FutureRescanRequested);
            // The destination is given the source's content etag, Cdash64 and size, since a rename
            // keeps the content, and is marked for a future rescan.
            rootNode = ReuseListToUpdateDestinationNode(rootNode, newDestinationActionResult, destinationNodeList);
            var newSourceActionResult = new SyncActionResult(null, WorkflowState.FutureRescanRequested);
            // Works on the root produced by the destination update; the source ends with no
            // archive data and a rescan request.
            rootNode = UseNewListToUpdateSourceNode(rootNode, newSourceActionResult);

            Logger.Debug("---");

            return rootNode;
        }
    }
}
