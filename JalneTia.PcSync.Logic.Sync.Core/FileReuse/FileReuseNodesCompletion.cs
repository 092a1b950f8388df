/*
 * Builds the file-reuse tasks for the current tree and applies them one after another to the
 * shared sync data. A fresh composer walks `syncWorkerData.RootNode` once to collect the tasks.
 * Each task then takes the current root and returns a new root, which replaces the stored one.
 * Archive info is saved after every task, and an abort is checked before each, so an abort stops
 * between tasks and keeps the earlier results saved.
 */
using System;

using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Implements <see cref="IFileReuseNodesCompletion"/>.
    /// </summary>
    public class FileReuseNodesCompletion : IFileReuseNodesCompletion
    {
        private readonly ISyncWorkerData syncWorkerData;
        private readonly IAbortForwarder abortForwarder;
        private readonly ITasksComposerFactory tasksComposerFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileReuseNodesCompletion"/> class.
        /// </summary>
        /// <param name="syncWorkerData">Obtains all data sync operations.</param>
        /// <param name="abortForwarder">Used for cancellation.</param>
        /// <param name="tasksComposerFactory">See <see cref="ITasksComposerFactory"/>.</param>
        public FileReuseNodesCompletion(ISyncWorkerData syncWorkerData, IAbortForwarder abortForwarder, ITasksComposerFactory tasksComposerFactory)
        {
            if (syncWorkerData == null)
            {
                throw new ArgumentNullException("syncWorkerData");
            }

            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            if (tasksComposerFactory == null)
            {
                throw new ArgumentNullException("tasksComposerFactory");
            }

            this.syncWorkerData = syncWorkerData;
            this.abortForwarder = abortForwarder;
            this.tasksComposerFactory = tasksComposerFactory;
        }

        /// <inheritdoc />
        public void CompleteFileReuseNodes()
        {
            // A new composer is made on every call because a composer keeps its pending
            // dictionaries and task list, so reusing one would carry over pairs from an earlier
            // run.
            ITasksComposer tasksComposer = this.tasksComposerFactory.Create();
            tasksComposer.Compose(this.syncWorkerData.RootNode);

            // Tasks run in the order the composer matched their pairs.
            foreach (ITask task in tasksComposer.Tasks)
            {
                // The abort check sits before any progress or tree change, so an abort leaves the
                // root as the last completed task produced.
                this.abortForwarder.ThrowExceptionIfAborted();
                this.syncWorkerData.NotifyProgress();
                this.syncWorkerData.NotifyStatus();

                // Each task receives the root returned by the previous task, so later tasks see
                // the updates made by earlier ones.
                this.syncWorkerData.RootNode = task.Execute(this.syncWorkerData.RootNode);
                // Saving after each task keeps the stored archive info in step with the root after
                // every single reuse step.
                this.syncWorkerData.SaveArchiveInfo();
            }
        }
    }
}
