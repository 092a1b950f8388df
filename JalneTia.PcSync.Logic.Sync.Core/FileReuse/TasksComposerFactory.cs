using System;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Implements <see cref="ITasksComposerFactory" />.
    /// </summary>
    public class TasksComposerFactory : ITasksComposerFactory
    {
        private readonly ITaskFactory taskFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="TasksComposerFactory"/> class.
        /// </summary>
        /// <param name="taskFactory">See <see cref="ITaskFactory"/>.</param>
        public TasksComposerFactory(ITaskFactory taskFactory)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException("taskFactory");
            }

            this.taskFactory = taskFactory;
        }

        /// <inheritdoc />
        public ITasksComposer Create()
        {
            // Each call returns an independent composer sharing the one task factory.
            return new TasksComposer(this.taskFactory);
        }
    }
}
