/*
 * Concrete AbstractSessionRestartException subclass with no added members; it forwards context,
 * message and inner exception unchanged up the chain.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart
{
    using System;

    public class SessionRestartNoInternetException : AbstractSessionRestartException
    {
        public SessionRestartNoInternetException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
