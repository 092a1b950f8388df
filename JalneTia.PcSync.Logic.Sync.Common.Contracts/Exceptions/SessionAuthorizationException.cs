/*
 * Exception for session authorization failures that holds only a message and no item context.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions
{
    using System;

    public class SessionAuthorizationException : Exception
    {
        public SessionAuthorizationException(string message)
            : base(message)
        {
        }
    }
}
