/*
 * Returns the nodes the selector picks as a sequence.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update
{
    using System.Collections.Generic;

    public interface IPathSelector<TNode>
    {
        IEnumerable<TNode> Select();
    }
}
