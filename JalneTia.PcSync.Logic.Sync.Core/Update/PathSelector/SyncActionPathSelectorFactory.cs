/*
 * Creates a SyncActionPathSelector for the given root and distance function; a null function
 * throws when the selector is constructed.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathSelector
{
    using System;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;

    public class SyncActionPathSelectorFactory : ISyncActionPathSelectorFactory
    {
        public IPathSelector<IJoinedNode> Create(IJoinedNode root, Func<IJoinedNode, uint?> getDistance)
        {
            return new SyncActionPathSelector(root, getDistance);
        }
    }
}
