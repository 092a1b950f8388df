/*
 * AbstractSyncException subtype whose innerException defaults to null, so callers can throw it
 * with just context and message.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions
{
    using System;

    public class PreconditionFailedSyncException : AbstractSyncException
    {
        public PreconditionFailedSyncException(IContext context, string message, Exception innerException = null)
            : base(context, message, innerException)
        {
        }
    }
}
