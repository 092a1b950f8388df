namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts
{
    public interface IServerScanStateListener
    {
        /// <summary>
        /// Receives a whole new snapshot rather than deltas.
        /// </summary>
        void ServerScanStateChanged(ServerScanState newState);
    }
}
