/*
 * Creates a tree updater over joined nodes rooted at the given node, without taking a distance
 * function.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate
{
    public interface IJoinedNodeUnverifiedTreeUpdaterFactory
    {
        ITreeUpdater<IJoinedNode> Create(IJoinedNode root);
    }
}
