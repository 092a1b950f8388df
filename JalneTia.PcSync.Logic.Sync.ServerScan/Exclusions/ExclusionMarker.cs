/*
 * Runs two exclusion passes over a server-scan tree and returns the tree that results. The
 * special-folder pass runs first and the user-defined pass runs second. Each pass receives the
 * tree returned by the one before it.
 */
using System;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    public class ExclusionMarker : IExclusionMarker
    {
        private readonly ISpecialFoldersExclusions specialFoldersExclusions;
        private readonly IUserDefinedExclusions userDefinedExclusions;

        /// <summary>
        /// Both collaborators are required, because MarkExclusions calls each of them
        /// unconditionally.
        /// </summary>
        public ExclusionMarker(ISpecialFoldersExclusions specialFoldersExclusions, IUserDefinedExclusions userDefinedExclusions)
        {
            if (specialFoldersExclusions == null)
            {
                throw new ArgumentNullException("specialFoldersExclusions");
            }

            if (userDefinedExclusions == null)
            {
                throw new ArgumentNullException("userDefinedExclusions");
            }

            this.specialFoldersExclusions = specialFoldersExclusions;
            this.userDefinedExclusions = userDefinedExclusions;
        }

        public IServerScanNode MarkExclusions(IServerScanNode rootNode)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            // The returned node replaces rootNode, so the user-defined pass works on whatever the
            // special-folder pass produced; swapping these two calls changes which pass sees the
            // other's result.
            rootNode = this.specialFoldersExclusions.MarkSpecialFoldersExclusions(rootNode);
            rootNode = this.userDefinedExclusions.MarkUserDefinedExclusions(rootNode);

            return rootNode;
        }
    }
}
