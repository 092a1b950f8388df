/*
 * Builds a path selector over client scan nodes from a root node and a target path. It takes the
 * same inputs as the tree updater factory, minus the deletion key.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathSelector
{
    public interface ILegacyPathSelectorFactory
    {
        IPathSelector<IClientScanNode> Create(IClientScanNode root, NodePath nodePath);
    }
}
