/*
 * Concrete AbstractOperationRestartException subclass adding nothing; context, message and inner
 * exception travel unchanged to AbstractSyncException, and base handlers catch it.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartUnauthorizedAccessException : AbstractOperationRestartException
    {
        public OperationRestartUnauthorizedAccessException(
            IContext context,
            string message,
            Exception innerException) : base(context, message, innerException)
        {
        }
    }
}
