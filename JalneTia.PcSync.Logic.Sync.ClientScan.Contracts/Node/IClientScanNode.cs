using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node
{
    /// <summary>
    /// One immutable node of the local tree; every member comes from IDataDigestNode.
    /// </summary>
    public interface IClientScanNode : IDataDigestNode<IClientScanNode, IClientScanData, IClientScanDigest>
    {
    }
}
