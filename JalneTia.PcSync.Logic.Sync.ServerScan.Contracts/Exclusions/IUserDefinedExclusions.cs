using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    /// <summary>
    /// The folders the user chose not to sync.
    /// </summary>
    public interface IUserDefinedExclusions
    {
        IServerScanNode MarkUserDefinedExclusions(IServerScanNode rootNode);
    }
}
