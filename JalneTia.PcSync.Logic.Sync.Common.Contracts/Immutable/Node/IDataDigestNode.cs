/*
 * Data node that also exposes a total digest and a digest over its child nodes.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node
{
    public interface IDataDigestNode<TNode, TData, TDigest> : IDataNode<TNode, TData>
    {
        TDigest TotalDigest { get; }

        TDigest DigestOverChildNodes { get; }
    }
}
