/*
 * Creates a joined-node path updater from a sequence of old nodes, with the same signature as the
 * unverified-node updater factory.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater
{
    public interface ISyncActionPathUpdaterFactory
    {
        IPathUpdater<IJoinedNode> Create(IEnumerable<IJoinedNode> oldNodes);
    }
}
