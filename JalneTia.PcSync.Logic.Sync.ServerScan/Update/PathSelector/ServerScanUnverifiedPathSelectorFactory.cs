/*
 * Creates a new unverified-path selector for each given root, so every update step chooses its
 * path from the current tree.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathSelector
{
    public class ServerScanUnverifiedPathSelectorFactory : IDefaultPathSelectorFactory<IServerScanNode>
    {
        public Common.Contracts.Immutable.Update.IPathSelector<IServerScanNode> Create(IServerScanNode root)
        {
            return new ServerScanUnverifiedPathSelector(root);
        }
    }
}
