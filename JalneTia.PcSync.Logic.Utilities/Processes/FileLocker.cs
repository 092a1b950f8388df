namespace JalneTia.PcSync.Logic.Utilities.Processes
{
    using System;
    using System.IO;
    using System.Threading;

    using Contracts.Processes;

    using NLog;

    /// <summary>
    /// A lock between processes around one file: the lock is a separate file beside it
    /// ("path.lock"), held open without sharing and deleted on release, so the guarded file itself
    /// stays readable and writable.
    /// </summary>
    public class FileLocker : IFileLocker, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private const int RetryMilliseconds = 50;

        private readonly string lockFilePath;

        private FileStream lockStream;

        public FileLocker(string path)
        {
            this.lockFilePath = path + ".lock";
        }

        /// <summary>
        /// Waits until the lock is free; false after the timeout, or at once when the folder is
        /// missing or the lock file may not be created.
        /// </summary>
        public bool Acquire()
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (true)
            {
                try
                {
                    this.lockStream = new FileStream(this.lockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
                    return true;
                }
                catch (Exception e) when (e is DirectoryNotFoundException || e is UnauthorizedAccessException)
                {
                    Logger.Debug("lock file cannot be created: ", e);
                    return false;
                }
                catch (IOException)
                {
                    if (DateTime.UtcNow > deadline)
                    {
                        Logger.Debug("--- timeout; lock is held elsewhere: " + this.lockFilePath);
                        return false;
                    }

                    Thread.Sleep(RetryMilliseconds);
                }
            }
        }

        public void Release()
        {
            if (this.lockStream != null)
            {
                this.lockStream.Dispose();
                this.lockStream = null;
            }
        }

        public void Dispose()
        {
            this.Release();
        }
    }
}
