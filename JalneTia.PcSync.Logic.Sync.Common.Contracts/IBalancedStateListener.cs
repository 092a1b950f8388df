/*
 * Callback that receives the new value when the balanced state changes.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface IBalancedStateListener
    {
        void BalancedStateChanged(bool newValue);
    }
}
