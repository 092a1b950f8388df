/*
 * Pairs the sources and destinations of file reuse in a joined tree by matching content keys, and
 * turns each pair into a move or rename task. The walk goes depth first from the root, visiting a
 * node before its children, and prunes every subtree whose four reuse counts add up to zero.
 * Client halves are matched on `ContentEtag` and server halves on `Cdash64`. Whichever half of a
 * pair is reached first waits in a dictionary until the other half arrives. Tasks are therefore
 * listed in the order their pairs complete, and all state builds up across calls on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Implements <see cref="ITasksComposer"/>.
    /// </summary>
    public class TasksComposer : ITasksComposer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITaskFactory taskFactory;
        /// <summary>
        /// Client sources still waiting for a destination, keyed by content etag; only one path per
        /// key is kept.
        /// </summary>
        private readonly Dictionary<string, NodePath> clientSourceDictionary;
        /// <summary>
        /// Client destinations still waiting for a source, keyed by content etag.
        /// </summary>
        private readonly Dictionary<string, NodePath> clientDestinationDictionary;
        /// <summary>
        /// Server sources still waiting for a destination, keyed by cdash64.
        /// </summary>
        private readonly Dictionary<string, NodePath> serverSourceDictionary;
        /// <summary>
        /// Server destinations still waiting for a source, keyed by cdash64.
        /// </summary>
        private readonly Dictionary<string, NodePath> serverDestinationDictionary;
        private readonly List<ITask> tasks;

        /// <summary>
        /// Initializes a new instance of the <see cref="TasksComposer"/> class.
        /// </summary>
        /// <param name="taskFactory">See <see cref="ITaskFactory"/>.</param>
        public TasksComposer(ITaskFactory taskFactory)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory");
            }

            this.taskFactory = taskFactory;
            this.clientSourceDictionary = new Dictionary<string, NodePath>();
            this.clientDestinationDictionary = new Dictionary<string, NodePath>();
            this.serverSourceDictionary = new Dictionary<string, NodePath>();
            this.serverDestinationDictionary = new Dictionary<string, NodePath>();
            this.tasks = new List<ITask>();
        }

        /// <inheritdoc />
        public IEnumerable<ITask> Tasks => this.tasks.ToArray();

        /// <summary>
        /// Fills the task list from the tree; a second call on the same instance adds to the
        /// existing dictionaries and tasks.
        /// </summary>
        public void Compose(IJoinedNode rootNode)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            // A pair needs at least one source and one destination, e.g. 3 client sources with 0
            // client destinations means no client pair can form.
            bool hasNoClientFileReuseAction = (rootNode.TotalDigest.FileReuseClientSourceCount == 0) || (rootNode.TotalDigest.FileReuseClientDestinationCount == 0);
            bool hasNoServerFileReuseAction = (rootNode.TotalDigest.FileReuseServerSourceCount == 0) || (rootNode.TotalDigest.FileReuseServerDestinationCount == 0);

            // The walk is skipped only when neither side can pair; if only client pairs are
            // possible, server halves are still visited and simply stay unmatched.
            if (hasNoClientFileReuseAction && hasNoServerFileReuseAction)
            {
                return;
            }

            // A null parent path marks the root, which gets the path "/".
            BuildInternal(rootNode, null);
        }

        private void BuildInternal(IJoinedNode node, NodePath parentPath)
        {
            // When all four counts are zero, the node and all of its children are skipped.
            if ((node.TotalDigest.FileReuseClientSourceCount
                 + node.TotalDigest.FileReuseClientDestinationCount
                 + node.TotalDigest.FileReuseServerSourceCount
                 + node.TotalDigest.FileReuseServerDestinationCount) == 0)
            {
                return;
            }

            // Child paths are built by appending each node's key to its parent's path, starting
            // from "/".
            NodePath nodePath = parentPath == null ? new NodePath("/") : parentPath.AppendName(node.Key);
            Logger.Debug("node path: {0}", nodePath);

            // A node without a sync action contributes nothing itself, but its children are still
            // walked.
            ISyncAction action = node.TotalDigest.SyncAction;
            if (action != null)
            {
                FileReuseFlags fileReuseFlags = action.FileReuseFlags;
                if (fileReuseFlags != FileReuseFlags.None)
                {
                    // One action may carry several flags, and each flag is handled on its own, so
                    // a node can be both a source and a destination.
                    if (fileReuseFlags.HasFlag(FileReuseFlags.ClientSource))
                    {
                        // The source key comes from the archived data, i.e. the content as last
                        // recorded for that path.
                        this.HandleClientSource(nodePath, node.Data.ArchiveData.ContentEtag);
                    }

                    if (fileReuseFlags.HasFlag(FileReuseFlags.ClientDestination))
                    {
                        // The client destination key comes from the server scan data, and the
                        // server destination key below comes from the client scan data.
                        this.HandleClientDestination(nodePath, node.Data.ServerScanNode.Data.ContentEtag);
                    }

                    if (fileReuseFlags.HasFlag(FileReuseFlags.ServerSource))
                    {
                        this.HandleServerSource(nodePath, node.Data.ArchiveData.Cdash64);
                    }

                    if (fileReuseFlags.HasFlag(FileReuseFlags.ServerDestination))
                    {
                        this.HandleServerDestination(nodePath, node.Data.ClientScanNode.Data.Cdash64);
                    }
                }
            }

            // Children come after the node's own halves, so a parent's entries are already
            // registered when its descendants look for partners.
            foreach (IJoinedNode childNode in node.ChildNodesValues)
            {
                this.BuildInternal(childNode, nodePath);
            }
        }

        private void HandleClientSource(NodePath sourcePath, string contentEtag)
        {
            NodePath destinationPath;
            // If a task cannot be built from the pair, control falls through and this source is
            // parked too, leaving the waiting destination in place.
            if (this.clientDestinationDictionary.TryGetValue(contentEtag, out destinationPath))
            {
                ITask task = this.CreateClientTask(sourcePath, destinationPath);
                if (task != null)
                {
                    this.tasks.Add(task);
                    // Removing the matched destination stops it from being paired a second time.
                    this.clientDestinationDictionary.Remove(contentEtag);

                    return;
                }
            }

            Logger.Debug("saving for later; contentEtag: {0}", contentEtag);
            // The indexer overwrites any earlier waiting source with the same etag, so only the
            // latest one can still be matched.
            this.clientSourceDictionary[contentEtag] = sourcePath;
        }

        private void HandleClientDestination(NodePath destinationPath, string contentEtag)
        {
            NodePath sourcePath;
            // Mirror of the source handler, with the roles of the two dictionaries swapped.
            if (this.clientSourceDictionary.TryGetValue(contentEtag, out sourcePath))
            {
                ITask task = this.CreateClientTask(sourcePath, destinationPath);
                if (task != null)
                {
                    this.tasks.Add(task);
                    this.clientSourceDictionary.Remove(contentEtag);

                    return;
                }
            }

            Logger.Debug("saving for later; contentEtag: {0}", contentEtag);
            // Overwrites any earlier unmatched destination with the same etag.
            this.clientDestinationDictionary[contentEtag] = destinationPath;
        }

        private void HandleServerSource(NodePath sourcePath, string cdash64)
        {
            NodePath destinationPath;
            // Same pairing rules as on the client side, keyed by cdash64 instead of the content
            // etag.
            if (this.serverDestinationDictionary.TryGetValue(cdash64, out destinationPath))
            {
                ITask task = this.CreateServerTask(sourcePath, destinationPath);
                if (task != null)
                {
                    this.tasks.Add(task);
                    this.serverDestinationDictionary.Remove(cdash64);

                    return;
                }
            }

            Logger.Debug("saving for later; cdash64: {0}", cdash64);
            // Overwrites any earlier unmatched server source with the same cdash64.
            this.serverSourceDictionary[cdash64] = sourcePath;
        }

        private void HandleServerDestination(NodePath destinationPath, string cdash64)
        {
            NodePath sourcePath;
            // Mirror of the server source handler.
            if (this.serverSourceDictionary.TryGetValue(cdash64, out sourcePath))
            {
                ITask task = this.CreateServerTask(sourcePath, destinationPath);
                if (task != null)
                {
                    this.tasks.Add(task);
                    this.serverSourceDictionary.Remove(cdash64);

                    return;
                }
            }

            Logger.Debug("saving for later; cdash64: {0}", cdash64);
            // Overwrites any earlier unmatched server destination with the same cdash64.
            this.serverDestinationDictionary[cdash64] = destinationPath;
        }

        /// <summary>
        /// Returns null when there is no single move or rename, e.g. `/a/x.txt` to `/b/y.txt` (both
        /// parts differ) or identical paths; the callers then park the half instead.
        /// </summary>
        private ITask CreateClientTask(NodePath sourcePath, NodePath destinationPath)
        {
            /*
             * There are 2 cases when there is a 'client file reuse' task to execute: 
             *  - a client file was moved to another folder keeping its name -> client file move task is created
             *  - a client file was renamed within the same folder -> client file rename task
             */
            if (sourcePath.ParentPath.ToString().Equals(destinationPath.ParentPath.ToString()))
            {
                // Same parent with the same name means nothing changed, so no task is made.
                return sourcePath.Name.Equals(destinationPath.Name)
                    ? null
                    : this.taskFactory.CreateClientFileRenameTask(sourcePath, destinationPath);
            }

            // Different parents: only an unchanged name gives a move, because a combined move and
            // rename yields null.
            return sourcePath.Name.Equals(destinationPath.Name)
                ? this.taskFactory.CreateClientFileMoveTask(sourcePath, destinationPath)
                : null;
        }

        /// <summary>
        /// Applies the same four-case decision as the client version, but builds tasks through the
        /// server factory methods.
        /// </summary>
        private ITask CreateServerTask(NodePath sourcePath, NodePath destinationPath)
        {
            /*
             * There are 2 cases when there is a 'server file reuse' task to execute: 
             *  - a server file was moved to another folder keeping its name -> server file move task is created
             *  - a server file was renamed within the same folder -> server file rename task 
             */
            if (sourcePath.ParentPath.ToString().Equals(destinationPath.ParentPath.ToString()))
            {
                return sourcePath.Name.Equals(destinationPath.Name)
                    ? null
                    : this.taskFactory.CreateServerFileRenameTask(sourcePath, destinationPath);
            }

            return sourcePath.Name.Equals(destinationPath.Name)
                ? this.taskFactory.CreateServerFileMoveTask(sourcePath, destinationPath)
                : null;
        }
    }
}
