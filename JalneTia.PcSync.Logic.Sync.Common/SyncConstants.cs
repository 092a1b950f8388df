namespace JalneTia.PcSync.Logic.Sync.Common
{
    /// <summary>
    /// Defines the SyncConstants.
    /// </summary>
    public class SyncConstants
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncConstants"/> class.
        /// </summary>
        public SyncConstants()
        {
            // 2147483648 is 2^31 bytes, one more than int.MaxValue, which is why it is stored as a
            // long.
            this.FileSizeLimit = 2147483648; // 2 GB
        }

        /// <summary>
        /// Gets the FileSizeLimit.
        /// </summary>
        public long FileSizeLimit { get; private set; }
    }
}
