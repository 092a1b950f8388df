/*
 * Answers shell extension queries about the watched directory, a path's sync status and its
 * context menu from the latest joined sync tree snapshot, and carries out folder sharing. Session
 * start and end set a flag and the share operations, then make the shell re-query the whole base
 * folder. Each snapshot is stored for lookups. While a session runs, the snapshot is also handed
 * to one background thread that walks the tree and sends change notifications, so snapshots
 * arriving during a walk collapse into the newest. Lookups turn a Windows path into a node path
 * with WinPathConverter and walk it from the root one segment at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NLog;
using JalneTia.PcSync.Logic.ShellExtension.Contracts;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.ShellExtension
{
    /// <summary>
    /// Bridges the sync tree to the Explorer shell. Before a session starts or after it ends,
    /// queries report Undefined (no overlay) or empty results.
    /// </summary>
    public class ShellExtensionRequests : IShellExtensionRequestsHelper, IShellExtensionRequests
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IFileSystemNotifier fileSystemNotifier;
        private readonly IShellExtensionNotifier shellExtensionNotifier;
        private readonly IShellExtensionResourceConverter resourceConverter;
        private readonly IFolderShareActionListener folderShareActionListener;
        /// <summary>
        /// Built once from syncFolderPath. Its normalized base path is the only directory reported
        /// to the shell and the root of every path translation.
        /// </summary>
        private readonly WinPathConverter winPathConverter;

        /// <summary>
        /// Guards rootNodeForNotification and isRunningStatusUpdates together, so a snapshot handed
        /// over just as the update thread exits is either taken by that thread or starts a new one.
        /// </summary>
        private readonly object locker;
        private IShareOperations shareOperations;
        /// <summary>
        /// Replaced on every snapshot, even outside a session. Readers copy it to a local first, so
        /// one walk always sees one tree.
        /// </summary>
        private IJoinedNode latestJoinedRootNode;
        /// <summary>
        /// Root waiting for the status-update thread, where null means nothing is queued. Each new
        /// snapshot overwrites it, so snapshots in between are never walked.
        /// </summary>
        private IJoinedNode rootNodeForNotification;
        /// <summary>
        /// True while a RunStatusUpdates thread is alive. It is set and cleared only under locker,
        /// so at most one such thread runs.
        /// </summary>
        private bool isRunningStatusUpdates;
        private bool isSessionStarted;

        public ShellExtensionRequests(IFileSystemNotifier fileSystemNotifier,
            IShellExtensionNotifier shellExtensionNotifier, IShellExtensionResourceConverter resourceConverter,
            IFolderShareActionListener folderShareActionListener,
            Func<string, WinPathConverter> createWinPathConverter, string syncFolderPath)
        {
            Logger.Debug("+++");
            if (fileSystemNotifier == null)
                throw new ArgumentNullException("fileSystemNotifier");

            if (shellExtensionNotifier == null)
                throw new ArgumentNullException("shellExtensionNotifier");

            if (resourceConverter == null)
                throw new ArgumentNullException("resourceConverter");

            if (folderShareActionListener == null)
                throw new ArgumentNullException("folderShareActionListener");

            if (createWinPathConverter == null)
                throw new ArgumentNullException("createWinPathConverter");

            if (string.IsNullOrEmpty(syncFolderPath))
                throw new ArgumentException("must not be null or empty", "syncFolderPath");

            this.fileSystemNotifier = fileSystemNotifier;
            this.shellExtensionNotifier = shellExtensionNotifier;
            this.resourceConverter = resourceConverter;
            this.folderShareActionListener = folderShareActionListener;
            // The converter throws ArgumentException for a path shorter than three characters or
            // without a drive-letter prefix, so construction can also fail here.
            winPathConverter = createWinPathConverter(syncFolderPath);

            locker = new object();
            isRunningStatusUpdates = false;
            rootNodeForNotification = null;
            isSessionStarted = false;
            Logger.Debug("---");
        }

        public void HandleSessionStarted(IShareOperations shareOperationsValue)
        {
            if (shareOperationsValue == null)
                throw new ArgumentNullException("shareOperationsValue");

            isSessionStarted = true;
            shareOperations = shareOperationsValue;
            // GetDirectories and GetSyncStatus now give different answers. Notifying the base
            // folder recursively and refreshing the directory list makes the shell ask again.
            fileSystemNotifier.NotifyChangeRecursive(winPathConverter.NormalizedWinBasePath);
            shellExtensionNotifier.NotifyRefreshDirectoryList();
        }

        public void HandleSessionEnded()
        {
            // From here on GetDirectories returns an empty list and GetSyncStatus returns
            // Undefined, and the same notification pair removes the overlays.
            isSessionStarted = false;
            shareOperations = null;
            fileSystemNotifier.NotifyChangeRecursive(winPathConverter.NormalizedWinBasePath);
            shellExtensionNotifier.NotifyRefreshDirectoryList();
        }

        public void HandleJoinedTreeSnapshotEvent(IJoinedNode rootNode)
        {
            // Stored before the session check, so lookups already have a tree when a session
            // starts later.
            latestJoinedRootNode = rootNode;

            if (!isSessionStarted)
                return;

            lock (locker)
            {
                rootNodeForNotification = rootNode;
                // If a walk is already running, it picks up rootNodeForNotification on its next
                // loop. A thread is started only when none is running.
                if (!isRunningStatusUpdates)
                {
                    isRunningStatusUpdates = true;
                    new Thread(RunStatusUpdates)
                    {
                        Name = "ShellExtensionRequestsStatusUpdatesThread"
                    }.Start();
                }
            }
        }

        public List<string> GetDirectories()
        {
            var returnValue = new List<string>();
            if (isSessionStarted)
                returnValue.Add(winPathConverter.NormalizedWinBasePath);

            return returnValue;
        }

        public FileSystemItemSyncStatus GetSyncStatus(string path, uint attributes)
        {
            if (!isSessionStarted)
                return FileSystemItemSyncStatus.Undefined;

            var nodeListFromPathArgument = GetNodeListFromWinPath(path);
            if (nodeListFromPathArgument == null)
                return FileSystemItemSyncStatus.Undefined;

            // A list of one holds only the root, meaning the path is the sync base folder itself,
            // which is reported as Undefined (no overlay).
            if (nodeListFromPathArgument.Count == 1)
                return FileSystemItemSyncStatus.Undefined;

            // The last node belongs to the path itself. For example, base c:\sync and path
            // c:\sync\a\b give the list root, a, b, and the status comes from b's TotalDigest.
            return nodeListFromPathArgument[nodeListFromPathArgument.Count - 1].TotalDigest.SyncStatus;
        }

        public IEnumerable<IContextMenuItem> GetContextMenu(List<string> pathList)
        {
            var returnValue = new List<IContextMenuItem>();

            // Only a single selection gets a menu. Several selected items yield an empty list.
            if (pathList.Count != 1)
                return returnValue;

            var path = pathList[0];
            var nodeListFromPathArgument = GetNodeListFromWinPath(path);
            if (nodeListFromPathArgument == null)
                return returnValue;

            // The base folder itself gets no menu, just as it gets no overlay.
            if (nodeListFromPathArgument.Count == 1)
                return returnValue;

            var node = nodeListFromPathArgument[nodeListFromPathArgument.Count - 1];
            // A file that resolves to a node still gets no entry. Only existing directories do.
            if (!Directory.Exists(path))
                return returnValue;

            // A matched folder always gets the sharing item. It is enabled only while a session is
            // started and the folder's status is Insync.
            var shareFolderContextMenu = resourceConverter.GetContextMenuItem(ContextMenuAction.EnableFolderSharing,
                isSessionStarted && node.TotalDigest.SyncStatus == FileSystemItemSyncStatus.Insync);
            returnValue.Add(shareFolderContextMenu);

            return returnValue;
        }

        public void ExecuteContextMenuAction(List<string> pathList, ContextMenuAction action)
        {
            // Uses the same single-selection rule as GetContextMenu. The action argument is not
            // passed on, and the thread always runs sharing.
            if (pathList.Count != 1)
                return;

            // A new thread lets the shell call return at once. The outcome reaches
            // folderShareActionListener instead of a return value.
            var thread = new Thread(ExecuteContextMenuActionThread)
            {
                Name = "ExecuteContextMenuActionThread"
            };
            thread.Start(pathList[0]);
        }

        /// <summary>
        /// Takes object because it is started as a parameterized thread start. The argument is the
        /// single selected path string.
        /// </summary>
        public void ExecuteContextMenuActionThread(object path)
        {
            if (!isSessionStarted)
                return;

            // Works on one snapshot even if a newer one arrives during the walk.
            var localJoinedRootNode = latestJoinedRootNode;
            if (localJoinedRootNode == null)
                return;

            var pathString = path as string;
            // As in GetNodeListFromWinPath, a null node path is checked here before its
            // segments are read.
            var nodePath = winPathConverter.WinPathToNodePath(pathString);
            if (nodePath == null)
                return;

            var segments = nodePath.Segments;

            IJoinedNode foundNode = null;
            var joinedNode = localJoinedRootNode;
            foreach (var segment in segments)
            {
                if (!joinedNode.IsContainer)
                    return;

                joinedNode = joinedNode.TryGetChildNode(segment);
                if (joinedNode != null)
                {
                    foundNode = joinedNode;
                }
                else
                {
                    return;
                }
            }

            // Stays null when the path is the base folder itself, since there are no segments to
            // walk, so the root is never shared.
            if (foundNode == null)
                return;

            // Only nodes that have a server scan node carry the resource type and id needed to
            // share.
            var scanNode = foundNode.Data.ServerScanNode;
            if (scanNode == null)
                return;

            var resource = new Resource(scanNode.Data.ResourceType, scanNode.Data.ResourceId);
            var shareName = string.Empty;
            var shareUri = string.Empty;

            // Failures are captured and reported instead of thrown, because an exception escaping
            // a thread's method ends the process.
            Exception exception = null;
            try
            {
                // Set before the call, so a failed share still reports which name it was for.
                shareName = scanNode.Data.Name;
                shareUri = shareOperations.ShareResource(
                    new Context(nodePath.ToString(), scanNode.Data.ResourceId), resource, scanNode.Data.Name);
                Logger.Debug(shareUri);
            }
            catch (Exception e)
            {
                exception = e;
            }

            var result = new FolderShareActionResult
                         {
                             WasSuccessful = exception == null,
                             Exception = exception,
                             ShareName = shareName,
                             ShareUri = shareUri
                         };
            folderShareActionListener.FolderShareActionExecuted(result);
        }

        /// <summary>
        /// Each pass takes the pending root and clears it under the lock. When nothing is pending,
        /// the same lock also clears isRunningStatusUpdates before exiting, which closes the gap
        /// with HandleJoinedTreeSnapshotEvent.
        /// </summary>
        private void RunStatusUpdates()
        {
            Logger.Debug("+++");
            while (true)
            {
                IJoinedNode joinedNode;
                lock (locker)
                {
                    joinedNode = rootNodeForNotification;
                    rootNodeForNotification = null;
                    if (joinedNode == null)
                    {
                        isRunningStatusUpdates = false;
                        Logger.Debug("---");
                        break;
                    }
                }
                Logger.Debug("start file system notification");
                NotifyChangeRecursive(joinedNode, new NodePath(@"\"));
                Logger.Debug("Sleeping");
                // The one-second pause throttles the walks. All snapshots that arrive meanwhile
                // are served by the next single walk.
                Thread.Sleep(1000);
            }
        }

        private void NotifyChangeRecursive(INode<IJoinedNode> joinedNode, NodePath path)
        {
            // Checked on every recursive call, so ending the session stops a walk at the next
            // node.
            if (!isSessionStarted)
                return;

            fileSystemNotifier.NotifyChange(winPathConverter.NodePathToWinPath(path));
            // Recurses only into children that have children of their own. Leaves and empty
            // folders are not notified individually.
            foreach (var innerJoinedNode in joinedNode.ChildNodesValues)
            {
                if (innerJoinedNode.ChildNodesCount > 0)
                {
                    var childPath = path.AppendName(innerJoinedNode.Data.Name);
                    NotifyChangeRecursive(innerJoinedNode, childPath);
                }
            }
        }

        // None of the returned nodes is null
        private IList<IJoinedNode> GetNodeListFromWinPath(string path)
        {
            // Copies the shared reference once, so the whole lookup uses one snapshot.
            var localJoinedRootNode = latestJoinedRootNode;
            if (localJoinedRootNode == null)
                return null;

            var nodePath = winPathConverter.WinPathToNodePath(path);
            if (nodePath == null)
                return null;

            var segments = nodePath.Segments;
            // The list starts with the root and gains one node per segment. Any non-container on
            // the way, or a missing child, returns null rather than a partial list.
            var returnValue = new List<IJoinedNode> {localJoinedRootNode};

            var currentNode = localJoinedRootNode;
            foreach (var segment in segments)
            {
                if (!currentNode.IsContainer)
                    return null;

                currentNode = currentNode.TryGetChildNode(segment);
                if (currentNode == null)
                    return null;

                returnValue.Add(currentNode);
            }

            return returnValue;
        }
    }
}
