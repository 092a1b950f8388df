using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    /// <summary>
    /// The server's own folders under the root, which are never synced.
    /// </summary>
    public interface ISpecialFoldersExclusions
    {
        IServerScanNode RemoveSpecialFolders(IServerScanNode rootNode);

        IServerScanNode MarkSpecialFoldersExclusions(IServerScanNode rootNode);
    }
}
