/*
 * Checks whether a path in the scanner's current client tree exists and carries a given etag,
 * walking down one segment at a time from the root.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using System;

namespace JalneTia.PcSync.Logic.Sync.ClientScan
{
    public class ClientScanTreeEtagValidator : IEtagValidator
    {
        private readonly IScanner<IClientScanNode> scanner;

        public ClientScanTreeEtagValidator(IScanner<IClientScanNode> scanner)
        {
            if (scanner == null)
            {
                throw new ArgumentNullException("scanner");
            }

            this.scanner = scanner;
        }

        public bool ValidateEtag(NodePath nodePath, string etag)
        {
            if (nodePath == null)
            {
                throw new ArgumentNullException("nodePath");
            }
            if (string.IsNullOrEmpty(etag))
            {
                throw new ArgumentException("param must not be null or empty", "etag");
            }

            var segments = nodePath.Segments;
            var idx = 0;
            // The root is read once, so the scanner replacing its root during the walk does not
            // affect this call.
            var node = scanner.CurrentRootNode;
            while (true)
            {
                if (node == null)
                {
                    return false;
                }

                // Once every segment is used, the reached node's etag is compared
                // case-sensitively; an empty path compares the root's own etag.
                if (idx == segments.Count)
                {
                    return node.Data.Etag.Equals(etag);
                }

                // Reaching a non-container before the path ends, or a missing child, yields false
                // rather than an exception.
                if (!node.IsContainer)
                {
                    return false;
                }

                var name = segments[idx++];
                node = node.TryGetChildNode(name);
            }
        }
    }
}
