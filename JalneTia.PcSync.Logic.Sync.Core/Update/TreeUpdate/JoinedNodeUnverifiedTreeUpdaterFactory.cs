/*
 * Keeps the unverified-node selector and updater factories and builds a new
 * JoinedNodeUnverifiedTreeUpdater for each root passed to Create.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class JoinedNodeUnverifiedTreeUpdaterFactory : IJoinedNodeUnverifiedTreeUpdaterFactory
    {
        private readonly IJoinedNodeUnverifiedPathSelectorFactory pathSelectorFactory;

        private readonly IJoinedNodeUnverifiedPathUpdaterFactory pathUpdaterFactory;

        /// <summary>
        /// No null checks here. A null factory is rejected by the updater's constructor when Create
        /// is called.
        /// </summary>
        public JoinedNodeUnverifiedTreeUpdaterFactory(IJoinedNodeUnverifiedPathSelectorFactory pathSelectorFactory, IJoinedNodeUnverifiedPathUpdaterFactory pathUpdaterFactory)
        {
            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        /// <summary>
        /// Each call returns a separate updater tied to the given root. It shares only the two
        /// factories with earlier updaters.
        /// </summary>
        public ITreeUpdater<IJoinedNode> Create(IJoinedNode root)
        {
            return new JoinedNodeUnverifiedTreeUpdater(root, pathSelectorFactory, pathUpdaterFactory);
        }
    }
}
