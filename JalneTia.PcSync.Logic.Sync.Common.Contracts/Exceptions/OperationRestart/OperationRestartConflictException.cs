/*
 * A concrete AbstractOperationRestartException subclass adding nothing; context, message and inner
 * exception pass up through the abstract base unchanged.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartConflictException : AbstractOperationRestartException
    {
        public OperationRestartConflictException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
