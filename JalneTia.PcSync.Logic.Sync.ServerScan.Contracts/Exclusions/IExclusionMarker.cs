using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    public interface IExclusionMarker
    {
        /// <summary>
        /// Returns the tree with IsExcludedHint set on every folder left out of the sync.
        /// </summary>
        IServerScanNode MarkExclusions(IServerScanNode rootNode);
    }
}
