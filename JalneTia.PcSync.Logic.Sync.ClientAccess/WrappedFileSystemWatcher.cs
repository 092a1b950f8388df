namespace JalneTia.PcSync.Logic.Sync.ClientAccess
{
    using System.IO;

    /// <summary>
    /// A file system watcher that hands each of its notifications to a node task provider.
    /// </summary>
    public class WrappedFileSystemWatcher : FileSystemWatcher
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WrappedFileSystemWatcher" /> class.
        /// </summary>
        /// <param name="nodeTaskProvider">The provider that receives the notifications.</param>
        public WrappedFileSystemWatcher(WindowsNodeTaskProvider nodeTaskProvider)
        {
            this.Changed += nodeTaskProvider.HandleChanged;
            this.Created += nodeTaskProvider.HandleCreated;
            this.Deleted += nodeTaskProvider.HandleDeleted;
            this.Renamed += nodeTaskProvider.HandleRenamed;
            this.Error += nodeTaskProvider.HandleError;
        }
    }
}
