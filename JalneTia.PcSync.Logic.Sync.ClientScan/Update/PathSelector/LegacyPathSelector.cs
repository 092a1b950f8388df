/*
 * Walks the client-scan tree along an explicit NodePath, one segment per step, keeping its depth
 * as mutable state. The target is the node reached once every segment has been consumed, so an
 * instance serves one walk only.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector
{
    public class LegacyPathSelector : AbstractPathSelector<IClientScanNode>
    {
        private readonly ReadOnlyCollection<string> pathSegments;

        /// <summary>
        /// Equals the number of segments consumed so far; it only ever grows.
        /// </summary>
        private int currentDepth;

        public LegacyPathSelector(IClientScanNode root, NodePath nodePath)
            : base(root, true)
        {
            if (nodePath == null)
            {
                throw new ArgumentNullException("nodePath");
            }

            this.pathSegments = nodePath.Segments;
            this.currentDepth = 0;
        }

        protected override bool IsTargetNode(IClientScanNode node)
        {
            // The node itself is ignored; for segments "a","b", depth reaches 2 after selecting
            // "a" then "b", so the node then reached is the target.
            return this.currentDepth == this.pathSegments.Count;
        }

        protected override IClientScanNode SelectChildNode(IClientScanNode parent)
        {
            // Reads the segment before advancing depth, so the segment at index 0 is used for the
            // first child.
            var childName = this.pathSegments[this.currentDepth];
            this.currentDepth++;

            // Returns null when no child has that name.
            return parent.TryGetChildNode(childName);
        }
    }
}
