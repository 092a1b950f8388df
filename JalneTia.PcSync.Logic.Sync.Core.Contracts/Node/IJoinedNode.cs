using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Node
{
    /// <summary>
    /// One immutable node of the joined tree; every member comes from IDataDigestNode.
    /// </summary>
    public interface IJoinedNode : IDataDigestNode<IJoinedNode, IJoinedData, IJoinedDigest>
    {
    }
}
