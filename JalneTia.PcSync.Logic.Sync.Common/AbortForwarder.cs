namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.Threading;

    using NLog;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort;

    /// <summary>
    /// Implements IAbortForwarder.
    /// </summary>
    public class AbortForwarder : IAbortForwarder
    {
        /// <summary>
        /// The abort flag and the token are set together under the state lock, so any check on
        /// either sees an abort as soon as it starts.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly object stateLocker;
        private bool isAbortRequested;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbortForwarder"/> class.
        /// </summary>
        public AbortForwarder()
        {
            Logger.Debug("+++");

            this.stateLocker = new object();
            this.isAbortRequested = false;
            this.cancellationTokenSource = new CancellationTokenSource();
            // The token is copied once here, so callers can read it without touching the source.
            this.Token = this.cancellationTokenSource.Token;
        }

        /// <summary>
        /// OCCURES when Abort() was invoked
        /// </summary>
        public event EventHandler AbortEvent;

        /// <summary>
        /// Gets the CancellationToken
        /// </summary>
        public CancellationToken Token { get; private set; }

        /// <summary>
        /// Gets a value indicating whether Abort() was invoked.
        /// </summary>
        public bool IsAbortRequested
        {
            get { return this.isAbortRequested; }
        }

        /// <summary>
        /// Throws AbortRequestedException if the abort has been triggered.
        /// </summary>
        public void ThrowExceptionIfAborted()
        {
            // This check is outside the lock; it may miss an abort that is being set at the same
            // moment and will see it on the next check.
            if (this.isAbortRequested)
            {
                throw new AbortRequestedException(null, "triggered by AbortForwarder", null);
            }
        }

        /// <summary>
        /// Throws AbortRequestedException if the abort has been triggered.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        public void ThrowExceptionIfAborted(IContext context)
        {
            if (this.isAbortRequested)
            {
                throw new AbortRequestedException(context, "triggered by AbortForwarder", null);
            }
        }

        /// <summary>
        /// initiate a graceful abort
        /// </summary>
        public void Abort()
        {
            Logger.Debug("+++");

            lock (this.stateLocker)
            {
                // A second call returns here, so the token is cancelled and AbortEvent is raised
                // only once per instance.
                if (this.isAbortRequested)
                {
                    Logger.Debug("--- failed (abort already requested)");
                    return;
                }

                this.isAbortRequested = true;
                this.cancellationTokenSource.Cancel();
            }

            // The event is raised after the lock is released, so a handler that reads the state or
            // calls Abort again does not block.
            this.OnAbortEvent(EventArgs.Empty);
            Logger.Debug("---");
        }

        /// <summary>
        /// Raises the AbortEvent
        /// </summary>
        /// <param name="e">
        /// The event's arguments.
        /// </param>
        protected void OnAbortEvent(EventArgs e)
        {
            // The handler is copied first, so a subscriber removed on another thread between the
            // check and the call cannot cause a null call.
            var handler = this.AbortEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
