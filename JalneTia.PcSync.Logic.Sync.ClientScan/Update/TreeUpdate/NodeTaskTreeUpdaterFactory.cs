/*
 * Creates one NodeTaskTreeUpdater per watcher task, sharing the same selector and path-updater
 * factories across all of them. The factories are not checked here; a null one is only rejected by
 * NodeTaskTreeUpdater's constructor on the first Create.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.TreeUpdate;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.TreeUpdate
{
    public class NodeTaskTreeUpdaterFactory : INodeTaskTreeUpdaterFactory
    {
        private readonly ILegacyPathSelectorFactory pathSelectorFactory;
        private readonly INodeTaskPathUpdaterFactory pathUpdaterFactory;

        public NodeTaskTreeUpdaterFactory(ILegacyPathSelectorFactory pathSelectorFactory, INodeTaskPathUpdaterFactory pathUpdaterFactory)
        {
            this.pathSelectorFactory = pathSelectorFactory;
            this.pathUpdaterFactory = pathUpdaterFactory;
        }

        public ITreeUpdater<IClientScanNode> Create(IClientScanNode root, NodePath nodePath, string keyOfTargetChildToDelete)
        {
            // Root, path and key pass through unchanged: ClientScanner gives the parent path and
            // child name for delete tasks, or the task path and null for resets.
            return new NodeTaskTreeUpdater(root, nodePath, keyOfTargetChildToDelete, pathSelectorFactory, pathUpdaterFactory);
        }
    }
}
