/*
 * Renames a client file in place and records the result in the joined node tree. Execute reads the
 * source file from the end of its node list. It takes the new name from the server scan of the
 * destination entry and asks the client to rename the file. It then updates the destination entry
 * and the source entry in turn, passing the new root from one update to the next and returning the
 * last one.
 */
using System;

using NLog;

using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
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

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    public class ClientFileRenameTask : AbstractTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IClientOperations clientOperations;

        public ClientFileRenameTask(
            NodePath sourcePath
            , NodePath destinationPath
            , INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory
            , ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory
            , IClientOperations clientOperations)
            : base(sourcePath, destinationPath, nodePathSelectorFactory, syncResultPathUpdaterFactory)
        {
            // A null client operations object is rejected here, so Execute can use the field
            // without checking it.
            if (clientOperations == null)
            {
                throw new ArgumentNullException("clientOperations");
            }
            this.clientOperations = clientOperations;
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
            // The last node of the source list is the file itself, and the whole list forms the
            // tree path that gives the client path.
            var sourceNode = nodeList[nodeList.Count - 1];
            var treePath = new JoinedTreePath(nodeList);

            // Get the destination node
            var destinationNodeList = GetDestinationNodeList(rootNode);
            var destinationNode = destinationNodeList[destinationNodeList.Count - 1];
            // The name comes from the server scan of the destination node, so the client file is
            // given the name the server side already uses; this needs that node to have server
            // scan data.
            var destinationName = destinationNode.Data.ServerScanNode.Data.Name;
            // The client scan etag of the source goes with the request, next to the file's client
            // path.
            clientOperations.RenameFileIfNotChanged(context, treePath.GetClientNodePath(), sourceNode.Data.ClientScanNode.Data.Etag, destinationName);

            // Update data
            var newDestinationActionResult = new SyncActionResult(ArchiveData.GetFileInstance(sourceNode.Data.ArchiveData.ContentEtag, sourceNode.Data.ArchiveData.Cdash64, sourceNode.Data.ArchiveData.Size), WorkflowState.FutureRescanRequested);
            // The destination entry gets the source's recorded content values, since a rename
            // leaves the content unchanged, and waits for a rescan.
            rootNode = ReuseListToUpdateDestinationNode(rootNode, newDestinationActionResult, destinationNodeList);
            var newSourceActionResult = new SyncActionResult(null, WorkflowState.FutureRescanRequested);
            // Runs after the destination update on the root it returned; the source keeps no
            // archive data.
            rootNode = UseNewListToUpdateSourceNode(rootNode, newSourceActionResult);

            Logger.Debug("---");

            return rootNode;
        }
    }
}
