using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Task;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Creates tasks
    /// </summary>
    public interface ITaskFactory
    {
        /// <summary>
        /// Create a client file move task
        /// </summary>
        /// <param name="sourcePath">Source path of existing file before processing</param>
        /// <param name="destinationPath">Destination path of file or node after processing</param>
        ITask CreateClientFileMoveTask(
            NodePath sourcePath,
            NodePath destinationPath);

        /// <summary>
        /// Create a server file move task
        /// </summary>
        /// <param name="sourcePath">Source path of existing file before processing</param>
        /// <param name="destinationPath">Destination path of file or node after processing</param>
        ITask CreateServerFileMoveTask(
            NodePath sourcePath,
            NodePath destinationPath);

        /// <summary>
        /// Create a client file rename task
        /// </summary>
        /// <param name="sourcePath">Source path of existing file before processing</param>
        /// <param name="destinationPath">Destination path of file or node after processing</param>
        ITask CreateClientFileRenameTask(
            NodePath sourcePath,
            NodePath destinationPath);

        /// <summary>
        /// Creates a server file rename task. The source is the existing server path and the
        /// destination is the path after renaming.
        /// </summary>
        ITask CreateServerFileRenameTask(
            NodePath sourcePath,
            NodePath destinationPath);
    }
}
