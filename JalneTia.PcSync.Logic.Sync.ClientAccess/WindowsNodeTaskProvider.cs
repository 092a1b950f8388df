namespace JalneTia.PcSync.Logic.Sync.ClientAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    /// <summary>
    /// Turns the file system watcher's notifications into node tasks. The watcher's threads add the
    /// tasks, the client scanner's thread takes them in the order they came.
    /// </summary>
    public class WindowsNodeTaskProvider : INodeTaskProvider
    {
        /// <summary>
        /// NLog logger created with the current class name.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The tasks not taken yet, oldest first. Also the lock object.
        /// </summary>
        private readonly Queue<NodeTask> tasks = new Queue<NodeTask>();

        /// <summary>
        /// Raised when the watcher fails for another reason than a buffer overflow.
        /// </summary>
        public event EventHandler<EventArgs> ProviderFailedEvent;

        /// <summary>
        /// Raised after each task added.
        /// </summary>
        public event EventHandler<EventArgs> TaskAddedEvent;

        /// <summary>
        /// Gets the number of tasks not taken yet.
        /// </summary>
        public int TaskCount
        {
            get
            {
                lock (this.tasks)
                {
                    return this.tasks.Count;
                }
            }
        }

        /// <summary>
        /// Takes the oldest task.
        /// </summary>
        /// <returns>The oldest task.</returns>
        /// <exception cref="InvalidOperationException">no task</exception>
        public NodeTask GetNextTask()
        {
            lock (this.tasks)
            {
                return this.tasks.Dequeue();
            }
        }

        /// <summary>
        /// A changed item is inspected again.
        /// </summary>
        public void HandleChanged(object sender, FileSystemEventArgs e)
        {
            this.AddTask(new NodeTaskReset(GetNodePath(e.Name)));
        }

        /// <summary>
        /// A new item shows in the listing of its folder, so the folder is inspected again.
        /// </summary>
        public void HandleCreated(object sender, FileSystemEventArgs e)
        {
            this.AddTask(new NodeTaskReset(GetNodePath(e.Name).ParentPath));
        }

        /// <summary>
        /// A deleted item is removed from its folder, which is inspected again.
        /// </summary>
        public void HandleDeleted(object sender, FileSystemEventArgs e)
        {
            this.AddTask(new NodeTaskDeleteAndResetParent(GetNodePath(e.Name)));
        }

        /// <summary>
        /// A rename is the delete of the old name and the creation of the new one.
        /// </summary>
        public void HandleRenamed(object sender, RenamedEventArgs e)
        {
            this.AddTask(new NodeTaskDeleteAndResetParent(GetNodePath(e.OldName)));
            this.AddTask(new NodeTaskReset(GetNodePath(e.Name).ParentPath));
        }

        /// <summary>
        /// After a buffer overflow the notifications are incomplete, so the whole tree is scanned
        /// again. Any other error means the folder can no longer be watched.
        /// </summary>
        public void HandleError(object sender, ErrorEventArgs e)
        {
            var exception = e.GetException();
            Logger.Debug("watcher error: {0}", exception);

            if (exception is InternalBufferOverflowException)
            {
                this.AddTask(new NodeTaskClear(new NodePath("/")));
                return;
            }

            var handler = this.ProviderFailedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The watcher's names are relative to the watched folder.
        /// </summary>
        private static NodePath GetNodePath(string name)
        {
            return new NodePath("/" + name);
        }

        private void AddTask(NodeTask task)
        {
            lock (this.tasks)
            {
                this.tasks.Enqueue(task);
            }

            var handler = this.TaskAddedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
