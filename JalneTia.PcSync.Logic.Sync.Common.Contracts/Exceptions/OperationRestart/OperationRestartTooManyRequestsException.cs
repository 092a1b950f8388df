/*
 * A further AbstractOperationRestartException subclass with no added members; it is caught by any
 * handler for the abstract base, and its arguments go straight up.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartTooManyRequestsException : AbstractOperationRestartException
    {
        public OperationRestartTooManyRequestsException(
            IContext context,
            string message,
            Exception innerException) : base(context, message, innerException)
        {
        }
    }
}
