/*
 * Concrete AbstractOperationRestartException subclass with no extra members; a catch on the
 * abstract base also catches it, and arguments are forwarded unchanged.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart
{
    using System;

    public class OperationRestartInputOutputException : AbstractOperationRestartException
    {
        public OperationRestartInputOutputException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
