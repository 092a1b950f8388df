using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository
{
    /// <summary>
    /// Keeps the scanned server tree between sessions.
    /// </summary>
    public interface IServerScanTreeRepository
    {
        /// <summary>
        /// Null when no tree is stored.
        /// </summary>
        IServerScanNode LoadTree();

        void SaveTree(IServerScanNode rootNode);
    }
}
