namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.IO;

    using NLog;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;

    /// <summary>
    /// Implements ITransferDir.
    /// </summary>
    public class TransferDir : ITransferDir
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string transferDirPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferDir"/> class.
        /// </summary>
        /// <param name="transferDirPath">
        /// The transfer dir path.
        /// </param>
        public TransferDir(string transferDirPath)
        {
            if (string.IsNullOrEmpty(transferDirPath))
            {
                // An empty path also throws ArgumentNullException here, not ArgumentException.
                throw new ArgumentNullException("transferDirPath");
            }

            this.transferDirPath = transferDirPath;

            try
            {
                if (!Directory.Exists(this.transferDirPath))
                {
                    Directory.CreateDirectory(this.transferDirPath);
                }
            }
            catch (Exception exception)
            {
                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to create Transfer directory", exception);
            }

            Logger.Debug("TransferDirPath:" + this.transferDirPath);
        }

        /// <summary>
        /// Copies a source file into the Transfer directory using a new guid for its name.
        /// </summary>
        /// <param name="sourceFilePath">
        /// The source file path.
        /// </param>
        /// <returns>
        /// The new file (=guid) name.
        /// </returns>
        public string CopyToTransferDir(string sourceFilePath)
        {
            Logger.Debug("+++");

            if (string.IsNullOrEmpty(sourceFilePath))
            {
                throw new ArgumentNullException("sourceFilePath");
            }

            // A new GUID name for each copy keeps parallel copies of files with the same name from
            // colliding; overwrite only matters if a GUID repeats.
            var fileName = Guid.NewGuid().ToString();
            var destinationFilePath = Path.Combine(this.transferDirPath, fileName);

            Logger.Debug("source: " + sourceFilePath);
            Logger.Debug("destination: " + destinationFilePath);

            // Copy and overwrite
            File.Copy(sourceFilePath, destinationFilePath, true);

            return fileName;
        }

        /// <summary>
        /// Attempts to delete the whole transfer directory content from the previous session.
        /// </summary>
        public void CleanupTransferDir()
        {
            Logger.Debug("+++");

            try
            {
                var directoryInfo = new DirectoryInfo(this.transferDirPath);

                foreach (var file in directoryInfo.GetFiles())
                {
                    // Read-only files are made writable first, because Delete fails on them.
                    file.IsReadOnly = false;
                    file.Delete();
                }

                foreach (var dir in directoryInfo.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            catch (Exception exception)
            {
                if (exception is UnauthorizedAccessException)
                {
                    // Access denied asks for the operation to be restarted; any other failure
                    // stops the session.
                    throw new OperationRestartUnauthorizedAccessException(new Context(), "failed to clear transfer dir", exception);
                }

                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to clear transfer dir", exception);
            }
        }

        /// <summary>
        /// Concatinates Transfer directory with the given filename and returns the full file path
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// The transfer file path.
        /// </returns>
        public string GetTransferFilePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            // The name is not checked; a rooted file name would make Path.Combine return it and
            // ignore the transfer folder.
            return Path.Combine(this.transferDirPath, fileName);
        }
    }
}
