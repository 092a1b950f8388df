using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    /// <summary>
    /// Adds missing reuse jobs to the sync tree.
    /// This should not be confused with tasks that are in the FileReuse folder! Tasks do REUSE but they are NOT "FILE REUSE" tasks
    /// </summary>
    public interface IFileReuseNodesCompletion
    {
        /// <summary>
        /// Adds the missing reuse jobs to the sync tree before the tree is executed.
        /// </summary>
        void CompleteFileReuseNodes();
    }
}
