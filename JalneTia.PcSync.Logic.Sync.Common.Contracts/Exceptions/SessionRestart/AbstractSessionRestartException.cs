/*
 * An abstract AbstractSyncException subtype with only a protected constructor; catching it also
 * catches every subclass, such as SessionRestartNoInternetException.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart
{
    using System;

    public abstract class AbstractSessionRestartException : AbstractSyncException
    {
        protected AbstractSessionRestartException(
            IContext context,
            string message,
            Exception innerException) : base(context, message, innerException)
        {
        }
    }
}
