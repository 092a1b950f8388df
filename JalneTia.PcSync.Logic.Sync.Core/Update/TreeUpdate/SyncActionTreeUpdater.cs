/*
 * Updates a joined-node tree through AbstractTreeUpdater using sync-action path selectors and
 * updaters. The same distance function is given to every selector it creates.
 * SyncActionNodesCompletion passes this updater the same function it uses for its loop check, so
 * selection and the loop's stop rule use one measure.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class SyncActionTreeUpdater : AbstractTreeUpdater<IJoinedNode>
    {
        /// <summary>
        /// Maps a joined node to an optional distance. It is never called here, only passed on to
        /// the selector factory.
        /// </summary>
        private readonly Func<IJoinedNode, uint?> getDistance;

        private readonly ISyncActionPathSelectorFactory pathSelectorFactory;

        private readonly ISyncActionPathUpdaterFactory pathUpdaterFactory;

        public SyncActionTreeUpdater(IJoinedNode root, Func<IJoinedNode, uint?> getDistance, ISyncActionPathSelectorFactory pathSelectorFactory, ISyncActionPathUpdaterFactory pathUpdaterFactory)
            : base(root)
        {
            // All three dependencies are checked at construction so a missing one fails at once.
            if (null == getDistance)
            {
                throw new ArgumentNullException("getDistance");
            }

            if (null == pathSelectorFactory)
            {
                throw new ArgumentNullException("pathSelectorFactory");
            }

            if (null == pathUpdaterFactory)
            {
                throw new ArgumentNullException("pathUpdaterFactory");
            }

            this.getDistance = getDistance;
            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        /// <summary>
        /// The selector gets both the root and the distance function, unlike the unverified
        /// updater.
        /// </summary>
        protected override IPathSelector<IJoinedNode> CreateSelector(IJoinedNode root)
        {
            return pathSelectorFactory.Create(root, getDistance);
        }

        /// <summary>
        /// The old nodes pass to the factory unchanged.
        /// </summary>
        protected override IPathUpdater<IJoinedNode> CreateUpdater(System.Collections.Generic.IEnumerable<IJoinedNode> oldNodes)
        {
            return pathUpdaterFactory.Create(oldNodes);
        }
    }
}
