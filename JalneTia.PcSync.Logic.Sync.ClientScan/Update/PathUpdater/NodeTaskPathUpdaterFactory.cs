/*
 * Supplies NodeTaskPathUpdater instances that all share one etag generator, binding each to a
 * path's old nodes and an optional child key to delete.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater
{
    public class NodeTaskPathUpdaterFactory : INodeTaskPathUpdaterFactory
    {
        private readonly IUniqueStringGenerator etagGenerator;

        /// <summary>
        /// The generator is stored unchecked; a null one makes Create throw from the updater's
        /// constructor.
        /// </summary>
        public NodeTaskPathUpdaterFactory(
            IUniqueStringGenerator etagGenerator)
        {
            this.etagGenerator = etagGenerator;
        }

        /// <summary>
        /// A null or empty key yields an updater that only resets the target without removing any
        /// child.
        /// </summary>
        public IPathUpdater<IClientScanNode> Create(IEnumerable<IClientScanNode> oldNodes, string keyOfTargetChildToDelete)
        {
            return new NodeTaskPathUpdater(oldNodes, keyOfTargetChildToDelete, this.etagGenerator);
        }
    }
}
