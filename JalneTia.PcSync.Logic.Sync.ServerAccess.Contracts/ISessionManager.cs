/*
 * Contract that exchanges a user name and password for a new session ID string, and offers an
 * argument-free call to invalidate a session ID.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    public interface ISessionManager
    {
        //--------------------------------------------------------------
        string GetNewSessionId(string userName, string password);

        //--------------------------------------------------------------
        void InvalidateSessionId();
    }
}
