/*
 * Builds a path updater from a sequence of existing nodes and the key of a target child to delete.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathUpdater
{
    public interface INodeTaskPathUpdaterFactory
    {
        IPathUpdater<IClientScanNode> Create(IEnumerable<IClientScanNode> oldNodes, string keyOfTargetChildToDelete);
    }
}
