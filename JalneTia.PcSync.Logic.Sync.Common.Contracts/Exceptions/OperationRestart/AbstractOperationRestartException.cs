/*
 * An abstract AbstractSyncException subtype with only a protected constructor, so it is built
 * through subclasses, and one catch clause on it covers them all.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public abstract class AbstractOperationRestartException : AbstractSyncException
    {
        protected AbstractOperationRestartException(
            IContext context,
            string message,
            Exception innerException) : base(context, message, innerException)
        {
        }
    }
}
