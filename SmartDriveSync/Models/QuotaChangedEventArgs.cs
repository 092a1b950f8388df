namespace SmartDriveSync.Models
{
    using System;

    /// <summary>
    /// The quota changed event args.
    /// </summary>
    public class QuotaChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuotaChangedEventArgs"/> class.
        /// </summary>
        /// <param name="quota">
        /// The quota.
        /// </param>
        public QuotaChangedEventArgs(ulong quota)
        {
            // The value is set only here. The private setter keeps it fixed for every handler of
            // the event.
            this.Quota = quota;
        }

        /// <summary>
        /// Gets the quota.
        /// </summary>
        public ulong Quota { get; private set; }
    }
}
