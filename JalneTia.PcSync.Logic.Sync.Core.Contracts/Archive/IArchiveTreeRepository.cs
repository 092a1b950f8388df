using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive
{
    /// <summary>
    /// Load archive on start and save it occasionally while running.
    /// </summary>
    public interface IArchiveTreeRepository
    {
        /// <returns>Null on any error. Throws nothing.</returns>
        IJoinedNode LoadTree();
        /// <summary>
        /// Throws nothing.
        /// </summary>
        void SaveTree(IJoinedNode rootNode);
    }
}
