/*
 * Concrete AbstractSessionRestartException subclass holding no state of its own; a handler for the
 * abstract base catches it, and arguments are forwarded unchanged.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart
{
    using System;

    public class SessionRestartSessionExpiredException : AbstractSessionRestartException
    {
        public SessionRestartSessionExpiredException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
