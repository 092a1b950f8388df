using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository
{
    /// <summary>
    /// Converts between the node tree and its stored form; null maps to null both ways.
    /// </summary>
    public interface IServerScanNodeSerializer
    {
        IServerScanNode SerialToNormal(ServerScanNodeSerial nodeSerial);

        ServerScanNodeSerial NormalToSerial(IServerScanNode node);
    }
}
