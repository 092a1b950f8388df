/*
 * Creates a joined-node tree updater from a root node plus a distance function that may return
 * null for a node.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate
{
    public interface ISyncActionTreeUpdaterFactory
    {
        ITreeUpdater<IJoinedNode> Create(IJoinedNode root, Func<IJoinedNode, uint?> getDistance);
    }
}
