/*
 * Exception that holds only a message, separate from the fatal-problem type so callers can catch
 * each one on its own.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;

    public class HttpTemporaryProblemException : Exception
    {
        public HttpTemporaryProblemException(string message)
            : base(message)
        {
        }
    }
}
