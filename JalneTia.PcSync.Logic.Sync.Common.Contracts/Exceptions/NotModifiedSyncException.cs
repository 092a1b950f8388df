/*
 * An AbstractSyncException subtype with no state of its own; its constructor hands all three
 * arguments to the base.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions
{
    using System;

    public class NotModifiedSyncException : AbstractSyncException
    {
        public NotModifiedSyncException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }
    }
}
