/*
 * Keeps the sync-action selector and updater factories and builds a new SyncActionTreeUpdater for
 * each root and distance function passed to Create.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class SyncActionTreeUpdaterFactory : ISyncActionTreeUpdaterFactory
    {
        private readonly ISyncActionPathSelectorFactory pathSelectorFactory;

        private readonly ISyncActionPathUpdaterFactory pathUpdaterFactory;

        /// <summary>
        /// No null checks here. The updater's constructor rejects a null factory or distance
        /// function when Create is called.
        /// </summary>
        public SyncActionTreeUpdaterFactory(ISyncActionPathSelectorFactory pathSelectorFactory, ISyncActionPathUpdaterFactory pathUpdaterFactory)
        {
            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        /// <summary>
        /// Each call binds a new updater to this root and distance function.
        /// </summary>
        public ITreeUpdater<IJoinedNode> Create(IJoinedNode root, Func<IJoinedNode, uint?> getDistance)
        {
            return new SyncActionTreeUpdater(root, getDistance, pathSelectorFactory, pathUpdaterFactory);
        }
    }
}
