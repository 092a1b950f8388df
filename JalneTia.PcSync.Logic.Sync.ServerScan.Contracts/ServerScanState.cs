using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts
{
    /// <summary>
    /// Snapshot passed to IServerScanStateListener: the same immutable counters as the client
    /// scan's state, for the server tree.
    /// </summary>
    public class ServerScanState : ClientScanState
    {
        public ServerScanState(bool isDirty, long scannedBytes, long scannedFiles, long scannedDirectories)
            : base(isDirty, scannedBytes, scannedFiles, scannedDirectories)
        {
        }
    }
}
