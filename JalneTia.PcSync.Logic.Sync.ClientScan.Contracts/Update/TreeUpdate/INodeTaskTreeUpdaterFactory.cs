/*
 * Builds a tree updater for client scan nodes from a root node, the node path to update, and the
 * key of a target child to delete.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.TreeUpdate
{
    public interface INodeTaskTreeUpdaterFactory
    {
        ITreeUpdater<IClientScanNode> Create(IClientScanNode root, NodePath nodePath, string keyOfTargetChildToDelete);
    }
}
