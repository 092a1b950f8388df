using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task
{
    /// <summary>
    /// The interface that all task must implement.
    /// Tasks are join nodes that need to be part of the sync job tree, but are created only when certain preconditions apply
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// When the task is executed it gets the join node that contains this task as its data
        /// and the root node of the join tree.
        /// The task can change the root node as needed.
        /// </summary>
        /// <param name="rootNode">root node</param>
        IJoinedNode Execute(IJoinedNode rootNode);
    }
}
