/*
 * Holds the server session id, which can be invalidated and then set up again.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncProcessorSessionContext
    {
        string ServerSessionId { get; }
        void InvalidateServerSessionId();
        bool Setup();
    }
}
