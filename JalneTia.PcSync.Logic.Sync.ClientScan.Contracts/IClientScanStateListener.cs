/*
 * Callback that receives a new ClientScanState each time the scan state changes.
 */
namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts
{
    public interface IClientScanStateListener
    {
        void ClientScanStateChanged(ClientScanState newState);
    }
}
