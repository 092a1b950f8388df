/*
 * Computes summary figures for a scanned tree: bytes and files counted under inspected entries,
 * directories counted at inspected containers, the distance in levels to the nearest Undefined
 * entry, and a retry time folded with Utc.MinimumOrNull. The first constructor covers an entry on
 * its own. The third merges the digests of sibling subtrees, and the second combines an entry with
 * such a merged digest.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Node
{
    /// <summary>
    /// Implementation of <see cref="IClientScanDigest"/>.
    /// </summary>
    public class ClientScanDigest : IClientScanDigest
    {
        public ClientScanDigest(IClientScanData data)
        {
            // Counts this entry as one file with its Size only when it is Inspected, whatever
            // IsDir says; any other state contributes nothing.
            if (ClientScanDataState.Inspected == data.StateHint)
            {
                ScannedBytes = data.Size;
                ScannedFiles = 1;
            }
            else
            {
                ScannedBytes = 0;
                ScannedFiles = 0;
            }
            
            ScannedDirectories = 0;

            // An Undefined entry is at distance 0. Otherwise the distance stays null, which means
            // no Undefined entry is reachable from here.
            if (ClientScanDataState.Undefined == data.StateHint)
            {
                DistanceToUndefinedNode = 0;
            }

            OldestErrorRetryTime = data.ErrorRetryTimeHint;
        }

        public ClientScanDigest(IClientScanData data, IClientScanDigest digestOverChildNodes)
        {
            // An entry that is not Inspected zeroes all three totals, so its children's counts are
            // dropped rather than passed up.
            if (ClientScanDataState.Inspected == data.StateHint)
            {
                ScannedBytes = digestOverChildNodes.ScannedBytes;
                ScannedFiles = digestOverChildNodes.ScannedFiles;
                ScannedDirectories = digestOverChildNodes.ScannedDirectories + 1;
            }
            else
            {
                ScannedBytes = 0;
                ScannedFiles = 0;
                ScannedDirectories = 0;
            }

            DistanceToUndefinedNode = data.StateHint == ClientScanDataState.Undefined ?
                0 :
                digestOverChildNodes.DistanceToUndefinedNode;

            OldestErrorRetryTime = Utc.MinimumOrNull(data.ErrorRetryTimeHint, digestOverChildNodes.OldestErrorRetryTime);
        }

        public ClientScanDigest(IEnumerable<IClientScanDigest> childNodeTotalDigestValues)
        {
            ScannedBytes = 0;
            ScannedFiles = 0;
            ScannedDirectories = 0;
            // An empty sequence leaves every count at zero, the distance null and the retry time
            // null.
            foreach (var childDigest in childNodeTotalDigestValues)
            {
                ScannedBytes += childDigest.ScannedBytes;
                ScannedFiles += childDigest.ScannedFiles;
                ScannedDirectories += childDigest.ScannedDirectories;

                var candidate = childDigest.DistanceToUndefinedNode;
                // Keeps the smallest non-null child distance and ignores null ones.
                if (candidate.HasValue &&
                    (!DistanceToUndefinedNode.HasValue || (candidate.Value < DistanceToUndefinedNode.Value)))
                {
                    DistanceToUndefinedNode = candidate;
                }

                OldestErrorRetryTime = Utc.MinimumOrNull(OldestErrorRetryTime, childDigest.OldestErrorRetryTime);
            }

            // Adds one level for the step from the parent down to these children. For example,
            // child distances null, 2 and 0 give 0 + 1 = 1.
            if (DistanceToUndefinedNode.HasValue)
            {
                DistanceToUndefinedNode = DistanceToUndefinedNode + 1;
            }
        }

        public long ScannedBytes { get; private set; }

        public long ScannedFiles { get; private set; }

        public long ScannedDirectories { get; private set; }

        public uint? DistanceToUndefinedNode { get; private set; }

        public Utc OldestErrorRetryTime { get; private set; }
    }
}
