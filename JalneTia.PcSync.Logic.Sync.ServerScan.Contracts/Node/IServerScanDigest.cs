namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node
{
    /// <summary>
    /// Totals over a subtree; only verified nodes are counted.
    /// </summary>
    public interface IServerScanDigest
    {
        long ScannedBytes { get; }

        long ScannedFiles { get; }

        long ScannedDirectories { get; }

        /// <summary>
        /// Null when no unverified node lies in the subtree; 0 when the node itself is unverified.
        /// </summary>
        uint? DistanceToUnverifiedNode { get; }

        ServerScanDataExclusionState ExclusionState { get; }
    }
}
