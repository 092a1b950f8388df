/*
 * Summarizes scan results as byte, file and directory totals, a distance to an undefined node, and
 * the oldest error retry time.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node
{
    public interface IClientScanDigest
    {
        long ScannedBytes { get; }

        long ScannedFiles { get; }

        long ScannedDirectories { get; }

        /// <summary>
        /// Nullable, so a digest can report no distance at all.
        /// </summary>
        uint? DistanceToUndefinedNode { get; }

        Utc OldestErrorRetryTime { get; }
    }
}
