/*
 * Applies one watcher task to the client tree by giving the abstract tree updater two hooks. The
 * base class receives the root; CreateSelector picks the nodes along nodePath from it, and
 * CreateUpdater hands the selected old nodes to a path updater together with the optional child
 * key to remove. A new instance is made per task, so path and key stay fixed for one update.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using System.Collections.Generic;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.TreeUpdate
{
    public class NodeTaskTreeUpdater : AbstractTreeUpdater<IClientScanNode>
    {
        private readonly NodePath nodePath;
        /// <summary>
        /// Not null-checked: null means the node at nodePath is reset without deleting a child, as
        /// ClientScanner passes for reset tasks.
        /// </summary>
        private readonly string keyOfTargetChildToDelete;
        private readonly ILegacyPathSelectorFactory pathSelectorFactory;
        private readonly INodeTaskPathUpdaterFactory pathUpdaterFactory;

        public NodeTaskTreeUpdater(IClientScanNode root, NodePath nodePath, string keyOfTargetChildToDelete, ILegacyPathSelectorFactory pathSelectorFactory, INodeTaskPathUpdaterFactory pathUpdaterFactory)
            : base(root)
        {
            if (nodePath == null)
            {
                throw new ArgumentNullException("nodePath");
            }
            if (pathSelectorFactory == null)
            {
                throw new ArgumentNullException("pathSelectorFactory");
            }
            if (pathUpdaterFactory == null)
            {
                throw new ArgumentNullException("pathUpdaterFactory");
            }

            this.nodePath = nodePath;
            this.keyOfTargetChildToDelete = keyOfTargetChildToDelete;
            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        protected override IPathSelector<IClientScanNode> CreateSelector(IClientScanNode root)
        {
            // The selector is built from the root the base class passes in, not from a field.
            return pathSelectorFactory.Create(root, nodePath);
        }

        protected override IPathUpdater<IClientScanNode> CreateUpdater(IEnumerable<IClientScanNode> oldNodes)
        {
            return pathUpdaterFactory.Create(oldNodes, keyOfTargetChildToDelete);
        }
    }
}
