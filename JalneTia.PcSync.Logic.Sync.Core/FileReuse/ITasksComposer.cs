using System.Collections.Generic;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// This is used in file reuse nodes completion to collect tasks and compose them onto the sync tree
    /// </summary>
    public interface ITasksComposer
    {
        /// <summary>
        /// Holds the tasks gathered so far. Compose puts these tasks onto the tree.
        /// </summary>
        IEnumerable<ITask> Tasks { get; }

        /// <summary>
        /// Inserts the collected tasks into the tree under the given root node.
        /// </summary>
        void Compose(IJoinedNode rootNode);
    }
}
