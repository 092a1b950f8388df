/*
 * A memberless AbstractSyncException subtype whose constructor passes context, message and inner
 * exception unchanged to the base.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort
{
    using System;

    public class AbortRequestedException : AbstractSyncException
    {
        public AbortRequestedException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
