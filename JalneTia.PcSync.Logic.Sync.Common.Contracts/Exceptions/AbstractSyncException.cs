/*
 * Base exception for sync failures; it carries the IContext of the item involved along with the
 * message and the inner exception.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions
{
    using System;

    public abstract class AbstractSyncException : Exception
    {
        protected AbstractSyncException(IContext context, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Context = context;
        }

        public IContext Context { get; private set; }
    }
}
