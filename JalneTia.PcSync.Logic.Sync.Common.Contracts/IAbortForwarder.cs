/*
 * An abort signal raised by Abort and observed through an event, a flag, a cancellation token, or
 * a method that throws, optionally with an item's context.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    using System;
    using System.Threading;

    public interface IAbortForwarder
    {
        event EventHandler AbortEvent;

        CancellationToken Token { get; }

        bool IsAbortRequested { get; }

        void ThrowExceptionIfAborted();

        void ThrowExceptionIfAborted(IContext context);

        void Abort();
    }
}
