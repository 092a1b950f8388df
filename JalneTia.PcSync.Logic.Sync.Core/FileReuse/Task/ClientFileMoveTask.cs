/*
 * Moves a client file into another folder and records the move in the joined node tree. Execute
 * finds the source and destination node lists from the root and asks the client to move the file.
 * It then updates the destination entry first and the source entry second. Each update returns a
 * new root, which the next step uses and which the caller gets back.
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
    public class ClientFileMoveTask : AbstractTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IClientOperations clientOperations;

        public ClientFileMoveTask(
            NodePath sourcePath
            , NodePath destinationPath
            , INodePathSelectorFactory<IJoinedNode> nodePathSelectorFactory
            , ISyncResultPathUpdaterFactory syncResultPathUpdaterFactory
            , IClientOperations clientOperations)
            : base(sourcePath, destinationPath, nodePathSelectorFactory, syncResultPathUpdaterFactory)
        {
            // The base constructor has already run here; a null client operations object fails
            // construction instead of failing later in Execute.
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
            // The source file is the last node of the list, so the list must not be empty.
            var sourceNode = nodeList[nodeList.Count - 1];
            var node = sourceNode.Data.ClientScanNode.Data;
            var treePath = new JoinedTreePath(nodeList);
            
            // Get the destination node
            var destinationNodeList = GetDestinationNodeList(rootNode);

            // The client gets the parent of the destination tree path, which is the folder to move
            // into, plus the etag from the client scan of the source.
            clientOperations.MoveFileIfNotChanged(context, treePath.GetClientNodePath(), node.Etag, new JoinedTreePath(destinationNodeList).ParentTreePath().GetClientNodePath());

            // Update data
            var newDestinationActionResult = new SyncActionResult(ArchiveData.GetFileInstance(sourceNode.Data.ArchiveData.ContentEtag, sourceNode.Data.ArchiveData.Cdash64, sourceNode.Data.ArchiveData.Size), WorkflowState.FutureRescanRequested);
            // The destination takes the source's content etag, Cdash64 and size, since a move does
            // not change the content, and is marked for a future rescan.
            rootNode = ReuseListToUpdateDestinationNode(rootNode, newDestinationActionResult, destinationNodeList);
            // The source loses its archive data and is marked for rescan too, working on the root
            // that already holds the destination change.
            var newSourceActionResult = new SyncActionResult(null, WorkflowState.FutureRescanRequested);
            rootNode = UseNewListToUpdateSourceNode(rootNode, newSourceActionResult);

            Logger.Debug("---");

            return rootNode;
        }
    }
}
