/*
 * Concrete AbstractOperationRestartException subclass that holds no state of its own; its
 * constructor passes context, message and inner exception up to AbstractSyncException.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartTempServerProblemException : AbstractOperationRestartException
    {
        public OperationRestartTempServerProblemException(
            IContext context,
            string message,
            Exception innerException) : base(context, message, innerException)
        {
        }
    }
}
