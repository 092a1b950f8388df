/*
 * Node with a TData payload; SetData returns a TNode holding the new value.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node
{
    public interface IDataNode<TNode, TData> : INode<TNode>
    {
        TData Data { get; }

        TNode SetData(TData value);
    }
}
