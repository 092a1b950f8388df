namespace JalneTia.PcSync.Logic.Utilities
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Task helpers under the names the callers use.
    /// </summary>
    public static class TaskEx
    {
        /// <summary>
        /// Completes after the delay; a cancelled token ends the task as cancelled.
        /// </summary>
        public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            return Task.Delay(delay, cancellationToken);
        }
    }
}
