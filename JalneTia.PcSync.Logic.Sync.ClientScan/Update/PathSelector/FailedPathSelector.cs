/*
 * Picks a path down the client-scan tree toward a node whose error retry is due, measured against
 * the root's oldest error retry time captured at construction. The constructor rejects a root
 * whose digest has no such time. Descent takes, at each parent, the first child whose subtree's
 * oldest retry time is not later than the root's. A node is the target when its own retry hint is
 * at or before that same time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP2101:MethodMustNotContainMoreLinesThan",
        Justification = "Reviewed.")]
    public class FailedPathSelector : AbstractPathSelector<IClientScanNode>
    {
        /// <summary>
        /// Fixed reference time taken once from the root; every later comparison is made against
        /// it, not against the current clock.
        /// </summary>
        private readonly Utc rootOldestErrorRetryTime;

        public FailedPathSelector(IClientScanNode root)
            : base(root, false)
        {
            this.rootOldestErrorRetryTime = root.TotalDigest.OldestErrorRetryTime;
            // Without a root time no comparison in IsTargetNode or IsSelectableChildNode could be
            // made.
            if (this.rootOldestErrorRetryTime == null)
            {
                throw new InvalidOperationException("root oldest error retry time has no value");
            }
        }

        protected override bool IsTargetNode(IClientScanNode node)
        {
            var errorRetryTimeHint = node.Data.ErrorRetryTimeHint;

            if (errorRetryTimeHint == null)
            {
                return false;
            }

            // A root time of 10:00 and a hint of 09:59 or 10:00 compare as 0 or more, so the node
            // is a target; a hint of 10:01 does not.
            return this.rootOldestErrorRetryTime.CompareTo(errorRetryTimeHint) >= 0;
        }

        protected override IClientScanNode SelectChildNode(IClientScanNode parent)
        {
            // Children are taken in ChildNodesValues order, and the first match wins even if a
            // later sibling would also match.
            foreach (var child in parent.ChildNodesValues)
            {
                if (this.IsSelectableChildNode(child))
                {
                    return child;
                }
            }

            // Null means no child subtree has a due error under this parent.
            return null;
        }

        private bool IsSelectableChildNode(IClientScanNode child)
        {
            var oldestChildErrorRetryTime = child.TotalDigest.OldestErrorRetryTime;

            if (oldestChildErrorRetryTime == null)
            {
                return false;
            }

            // A child with no error anywhere in its subtree has a null time and is skipped above.
            return this.rootOldestErrorRetryTime.CompareTo(oldestChildErrorRetryTime) >= 0;
        }
    }
}
