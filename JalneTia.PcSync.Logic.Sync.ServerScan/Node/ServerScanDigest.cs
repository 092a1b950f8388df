/*
 * Computes the per-node summary used by the scan tree: scanned bytes, files and directories, the
 * distance to the nearest unverified node, and the exclusion state. Each constructor covers one
 * case: a leaf built from its own data, a container built from its data plus the combined digest
 * of its children, or the combination of several child digests. Unverified nodes contribute zero
 * counts and a distance of 0. A null distance means no unverified node was found below.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Node
{
    public class ServerScanDigest : IServerScanDigest
    {
        public ServerScanDigest(IServerScanData data)
        {
            // For a verified leaf, the distance stays null. For example, a verified 500-byte file
            // gives 500 bytes, 1 file and a null distance. The leaf's own IsExcludedHint is not
            // read here, so the state is always None.
            if (data.IsNodeInfoVerifiedHint)
            {
                this.ScannedBytes = data.Size;
                this.ScannedFiles = 1;
            }
            else
            {
                this.ScannedBytes = 0;
                this.ScannedFiles = 0;
                this.DistanceToUnverifiedNode = 0U;
            }

            this.ScannedDirectories = 0;

            this.ExclusionState = ServerScanDataExclusionState.None;
        }

        public ServerScanDigest(IServerScanData data, IServerScanDigest digestOverChildNodes)
        {
            // A container is counted only when both its own information and its child list are
            // verified; otherwise everything beneath it is reset to zero and the distance becomes
            // 0.
            if (data.IsNodeInfoVerifiedHint && data.IsChildInfoVerifiedHint)
            {
                this.ScannedBytes = digestOverChildNodes.ScannedBytes;
                this.ScannedFiles = digestOverChildNodes.ScannedFiles;
                // The + 1 counts this container itself on top of the directories below it.
                this.ScannedDirectories = digestOverChildNodes.ScannedDirectories + 1;
                this.DistanceToUnverifiedNode = digestOverChildNodes.DistanceToUnverifiedNode;
            }
            else
            {
                this.ScannedBytes = 0;
                this.ScannedFiles = 0;
                this.ScannedDirectories = 0;
                this.DistanceToUnverifiedNode = 0U;
            }

            // An explicit hint on this node takes precedence; otherwise the node inherits the
            // state of its children, which the combining constructor sets only to None or
            // Implicitly.
            this.ExclusionState = data.IsExcludedHint ? ServerScanDataExclusionState.Explicitly : digestOverChildNodes.ExclusionState;
        }

        /// <summary>
        /// With an empty sequence, the result is zero counts, state None and a null distance.
        /// </summary>
        public ServerScanDigest(IEnumerable<IServerScanDigest> childNodeTotalDigestValues)
        {
            this.ScannedBytes = 0;
            this.ScannedFiles = 0;
            this.ScannedDirectories = 0;
            this.ExclusionState = ServerScanDataExclusionState.None;

            foreach (IServerScanDigest childNodeDigest in childNodeTotalDigestValues)
            {
                uint? childDistanceToUnverifiedNode = childNodeDigest.DistanceToUnverifiedNode;

                if (childDistanceToUnverifiedNode != null)
                {
                    // Keeps the smallest non-null distance among the children. For example, child
                    // distances null, 2 and 0 leave 0 here, which becomes 1 after the increment
                    // below.
                    if (this.DistanceToUnverifiedNode == null || childDistanceToUnverifiedNode < this.DistanceToUnverifiedNode)
                    {
                        this.DistanceToUnverifiedNode = childDistanceToUnverifiedNode;
                    }
                }

                this.ScannedBytes += childNodeDigest.ScannedBytes;
                this.ScannedFiles += childNodeDigest.ScannedFiles;
                this.ScannedDirectories += childNodeDigest.ScannedDirectories;

                // Any excluded descendant, whether explicitly or implicitly excluded, marks the
                // combined result as Implicitly excluded.
                switch (childNodeDigest.ExclusionState)
                {
                    case ServerScanDataExclusionState.Explicitly:
                    case ServerScanDataExclusionState.Implicitly:
                    {
                        this.ExclusionState = ServerScanDataExclusionState.Implicitly;
                        break;
                    }
                }
            }

            // The increment adds the one step from this level down to the child; a null distance
            // stays null.
            if (this.DistanceToUnverifiedNode != null)
            {
                this.DistanceToUnverifiedNode = this.DistanceToUnverifiedNode + 1;
            }
        }

        public long ScannedBytes { get; private set; }
        public long ScannedFiles { get; private set; }
        public long ScannedDirectories { get; private set; }
        public uint? DistanceToUnverifiedNode { get; private set; }
        public ServerScanDataExclusionState ExclusionState { get; private set; }
    }
}
