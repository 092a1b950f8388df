/*
 * Updates a tree of joined nodes through the shared AbstractTreeUpdater, which is given the root.
 * Its two overrides hand the work of building the path selector and the path updater to injected
 * unverified-node factories. It adds no state of its own beyond those factories. A fresh updater
 * is built for each root.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;

namespace JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate
{
    public class JoinedNodeUnverifiedTreeUpdater : AbstractTreeUpdater<IJoinedNode>
    {
        private readonly IJoinedNodeUnverifiedPathSelectorFactory pathSelectorFactory;

        private readonly IJoinedNodeUnverifiedPathUpdaterFactory pathUpdaterFactory;

        public JoinedNodeUnverifiedTreeUpdater(IJoinedNode root, IJoinedNodeUnverifiedPathSelectorFactory pathSelectorFactory, IJoinedNodeUnverifiedPathUpdaterFactory pathUpdaterFactory)
            : base(root)
        {
            // Both factories are checked at construction, so a missing one fails here and not
            // later when a selector or updater is first built.
            if (null == pathSelectorFactory)
            {
                throw new ArgumentNullException("pathSelectorFactory");
            }

            if (null == pathUpdaterFactory)
            {
                throw new ArgumentNullException("pathUpdaterFactory");
            }

            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        /// <summary>
        /// The root given here goes to the factory as received, so selection runs on that tree.
        /// </summary>
        protected override IPathSelector<IJoinedNode> CreateSelector(IJoinedNode root)
        {
            return pathSelectorFactory.Create(root);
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
