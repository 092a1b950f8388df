namespace JalneTia.PcSync.Logic.Sync.ClientAccess
{
    using System;

    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher;

    /// <summary>
    /// The watcher for observing directory notifications and transforming them to events and node tasks.
    /// </summary>
    public class WatcherAdapter : IWatcherAdapter
    {
        /// <summary>
        /// The watcher windows directory path.
        /// </summary>
        private readonly string watcherWinDirPath;
        
        /// <summary>
        /// The node task provider for node changes.
        /// </summary>
        private readonly WindowsNodeTaskProvider nodeTaskProvider;

        /// <summary>
        /// The wrapped windows file system watcher. Null if StopWatcher() was called.
        /// </summary>
        private WrappedFileSystemWatcher watcher;
        
        /// <summary>
        /// The state of the watcher.
        /// </summary>
        private State state;

        /// <summary>
        /// Initializes a new instance of the <see cref="WatcherAdapter" /> class.
        /// </summary>
        /// <param name="watcherWinDirPath">The watcher windows directory path.</param>
        public WatcherAdapter(string watcherWinDirPath)
        {
            // idle
            this.state = State.Idle;

            // The path is only used by StartWatcher, so an invalid path is not detected until
            // start.
            this.watcherWinDirPath = watcherWinDirPath;
            this.nodeTaskProvider = new WindowsNodeTaskProvider();
        }

        /// <summary>
        /// The state of this watcher.
        /// </summary>
        private enum State
        {
            Idle,
            Started,
            Stopped
        }

        /// <summary>
        /// Gets the node task provider.
        /// </summary>
        public INodeTaskProvider NodeTaskProvider
        {
            get
            {
                return this.nodeTaskProvider;
            }
        }

        /// <summary>
        /// Starts the watcher to raise windows events.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">invalid state</exception>
        public void StartWatcher()
        {
            // idle
            if (this.state != State.Idle)
            {
                // The state moves one way only, Idle to Started to Stopped. A watcher cannot be
                // restarted after it has been stopped.
                throw new InvalidOperationException("invalid state");
            }

            this.state = State.Started;

            // http://msdn.microsoft.com/de-de/library/ee254573.aspx
            this.watcher = new WrappedFileSystemWatcher(this.nodeTaskProvider);
            // The filter is a wildcard, so all files are reported; ignoring is handled elsewhere.
            this.watcher.Filter = "*.*"; // =default; notify requires enumerating all events; if a task node should be ignored ".PcSyncIgnore" files can be created || http://msdn.microsoft.com/en-us/library/47bxt368.aspx
            // Subdirectories are included so a single watcher covers the whole synced tree.
            this.watcher.IncludeSubdirectories = true;

            // http://msdn.microsoft.com/en-us/library/system.io.filesystemwatcher.internalbuffersize.aspx
            this.watcher.InternalBufferSize = 32768;

            // http://msdn.microsoft.com/en-us/library/a01f6wx4.aspx
            this.watcher.NotifyFilter = 0;
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.FileName;    // notify required
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.DirectoryName;   // notify required
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.Attributes;  // zero-length files don't trigger updates (and only if the files don't already exist when PcSyncDesktop is started)
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.Size;        // size => last write (change)
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.CreationTime;
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.LastWrite;   // sometimes size and lastwrite happen at nearly the same time; only one notification; 
            this.watcher.NotifyFilter |= System.IO.NotifyFilters.Security;    // needed to map security exceptions of file operations

            // adapt watcher settings
            this.watcher.Path = this.watcherWinDirPath;

            // start
            this.watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Stops the watcher.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">invalid state</exception>
        public void StopWatcher()
        {
            // started or idle
            if (this.state == State.Stopped)
            {
                // StopWatcher may be called from Idle as well. It is rejected only when the
                // watcher is already stopped.
                throw new InvalidOperationException("invalid state");
            }

            this.state = State.Stopped;

            if (this.watcher != null)
            {
                // Events are disabled before Dispose so that no further events are raised once the
                // watcher is nulled.
                this.watcher.EnableRaisingEvents = false;   // makes call synchronous (Dispose is not sufficient)
                this.watcher.Dispose();
                this.watcher = null;
            }
        }
    }
}
