/*
 * Precomputed per-node values that sum up a subtree. They include distances to nodes needing a
 * scan, an action or a given phase, and flags for nested changes and rescan requests. They also
 * hold file counts and bytes, reuse counts and a displayable sync status.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Node
{
    /// <summary>
    /// Digest: A calculated value for easy accessibility. Only valid after a recalculation cycle.
    /// </summary>
    public interface IJoinedDigest
    {
        uint? DistanceToUnverifiedNode { get; }
        ISyncAction SyncAction { get; }
        uint? DistanceToRequiredSyncAction { get; }
        uint? DistanceToArchiveRework { get; }
        uint? DistanceToDirectoryPrepare { get; }
        bool HasNestedAdditionsOrModifications { get; }
        bool HasNestedFutureRescanRequest { get; }
        bool HasNestedImmediateRescanRequest { get; }

        int FileCount { get; }
        long FileBytes { get; }
        /// <summary>
        /// There is one counter here for each FileReuseFlags bit other than None.
        /// </summary>
        int FileReuseClientSourceCount { get; }
        int FileReuseClientDestinationCount { get; }
        int FileReuseServerSourceCount { get; }
        int FileReuseServerDestinationCount { get; }
        FileSystemItemSyncStatus SyncStatus { get; }
    }
}
