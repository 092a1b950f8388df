/*
 * Concrete AbstractOperationRestartException subclass whose constructor forwards context, message
 * and inner exception; a handler for the abstract base catches it.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartNotFoundException : AbstractOperationRestartException
    {
        public OperationRestartNotFoundException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
