/*
 * Path selector over the joined tree whose per-node distance comes from a caller-supplied function
 * rather than a fixed digest property. A null function throws ArgumentNullException at
 * construction.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathSelector
{
    using System;
    using PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
    using PcSync.Logic.Sync.Core.Contracts.Node;

    public class SyncActionPathSelector : AbstractPathSelectorByDistance<IJoinedNode>
    {
        private readonly Func<IJoinedNode, uint?> getDistance;

        public SyncActionPathSelector(IJoinedNode oldRoot, Func<IJoinedNode, uint?> getDistance) : base(oldRoot, false)
        {
            if (getDistance == null)
            {
                throw new ArgumentNullException("getDistance");
            }
            this.getDistance = getDistance;
        }

        protected override uint? GetDistanceToTargetNode(IJoinedNode node)
        {
            return getDistance(node);
        }
    }
}
