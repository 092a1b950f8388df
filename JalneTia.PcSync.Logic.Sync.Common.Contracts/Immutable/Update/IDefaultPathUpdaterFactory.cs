/*
 * Builds a path updater from a sequence of existing nodes.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    using System.Collections.Generic;

    public interface IDefaultPathUpdaterFactory<TNode>
    {
        IPathUpdater<TNode> Create(IEnumerable<TNode> oldNodes);
    }
}
