using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node
{
    /// <summary>
    /// One immutable node of the server tree; every member comes from IDataDigestNode.
    /// </summary>
    public interface IServerScanNode : IDataDigestNode<IServerScanNode, IServerScanData, IServerScanDigest>
    {
    }
}
