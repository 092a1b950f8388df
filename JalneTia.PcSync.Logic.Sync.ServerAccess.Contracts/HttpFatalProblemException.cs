/*
 * Exception that holds only a message, separate from the temporary-problem type so callers can
 * catch each one on its own.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;

    public class HttpFatalProblemException : Exception
    {
        public HttpFatalProblemException(string message)
            : base(message)
        {
        }
    }
}
