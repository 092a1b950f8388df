namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.IO;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;

    /// <summary>
    /// Manages the data and cdash64 files of a download file item.
    /// </summary>
    public class DownloadFileItem : IDownloadFileItem
    {
        /// <summary>
        /// Files for one item are named &lt;key&gt;.data and &lt;key&gt;.cdash64 inside the
        /// download area folder.
        /// </summary>
        private readonly string dirPath;
        private readonly string key;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadFileItem"/> class.
        /// </summary>
        /// <param name="dirPath">the path of the item's directory</param>
        /// <param name="key">the item's key</param>
        public DownloadFileItem(string dirPath, string key)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new ArgumentException("value must not be null or empty", "dirPath");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("value must not be null or empty", "key");
            }

            this.dirPath = dirPath;
            this.key = key;
        }

        /// <summary>
        /// Gets a value indicating whether this item has a data file.
        /// </summary>
        public bool HasData()
        {
            return File.Exists(this.GetDataFilePath());
        }

        /// <summary>
        /// Gets the path of a new temporary (not existing) data file
        /// </summary>
        /// <returns>the path</returns>
        public string GetTempDataPath()
        {
            // A temporary path is only handed out while the final data file is missing, so
            // finished data is never downloaded again on top of itself.
            if (File.Exists(this.GetDataFilePath()))
            {
                throw new InvalidOperationException("data file already exists");
            }

            return this.GetTempDataFilePath();
        }

        /// <summary>
        /// Moves the temporary data file to the data file.
        /// </summary>
        public void SetDataFromTempData()
        {
            var dataFilePath = this.GetDataFilePath();

            if (File.Exists(dataFilePath))
            {
                throw new InvalidOperationException("data file already exists");
            }

            // Every item uses the same "temp.data" name in the shared folder, so only one item at
            // a time can be in the middle of a download.
            var tempDataFilePath = this.GetTempDataFilePath();

            if (!File.Exists(tempDataFilePath))
            {
                throw new InvalidOperationException("temp data file does not exist");
            }

            try
            {
                // Data is written to the temporary file first and then moved, so the data file
                // only appears when it is complete and HasData never sees a partial download.
                File.Move(tempDataFilePath, dataFilePath);
            }
            catch (Exception exception)
            {
                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to set data", exception);
            }
        }

        /// <summary>
        /// Gets the path of this item's data file
        /// </summary>
        /// <returns>the path</returns>
        public string GetDataPath()
        {
            var dataFilePath = this.GetDataFilePath();

            if (!File.Exists(dataFilePath))
            {
                throw new InvalidOperationException("data file does not exist");
            }

            return dataFilePath;
        }

        /// <summary>
        /// Gets a value indicating whether this item has a cdash64 file.
        /// </summary>
        /// <returns>A value indicating whether this item has a cdash64 file</returns>
        public bool HasCdash64()
        {
            return File.Exists(this.GetCdash64FilePath());
        }

        /// <summary>
        /// Sets the cdash64 string by creating a file with it.
        /// </summary>
        /// <param name="cdash64">the cdash64 string</param>
        public void SetCdash64(string cdash64)
        {
            if (string.IsNullOrEmpty(cdash64))
            {
                throw new ArgumentException("value must not be null or empty", "cdash64");
            }

            // The cdash64 file is set only once; call Clear before writing a new value.
            var cdash64FilePath = this.GetCdash64FilePath();

            if (File.Exists(cdash64FilePath))
            {
                throw new InvalidOperationException("cdash64 file already exists");
            }

            var tempCdash64FilePath = this.GetTempCdash64FilePath();

            try
            {
                // The text is written to a temporary file and then moved into place, so a failed
                // write never leaves a partial cdash64 file under the final name.
                File.WriteAllText(tempCdash64FilePath, cdash64);
                File.Move(tempCdash64FilePath, cdash64FilePath);
            }
            catch (Exception exception)
            {
                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to set cdash64", exception);
            }
        }

        /// <summary>
        /// Gets the cdash64 string.
        /// </summary>
        /// <returns>The cdash64 string</returns>
        public string GetCdash64()
        {
            var cdash64FilePath = this.GetCdash64FilePath();

            if (!File.Exists(cdash64FilePath))
            {
                throw new InvalidOperationException("cdash64 file does not exist");
            }

            try
            {
                return File.ReadAllText(cdash64FilePath);
            }
            catch (Exception exception)
            {
                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to get cdash64", exception);
            }
        }

        /// <summary>
        /// Deletes data and cdash64 files if they exist
        /// </summary>
        public void Clear()
        {
            // Temporary files are not removed here; only the final data and cdash64 files are
            // deleted.
            this.ClearFile(this.GetDataFilePath());
            this.ClearFile(this.GetCdash64FilePath());
        }

        private string GetTempDataFilePath()
        {
            return this.GetFilePath("temp.data");
        }

        private string GetTempCdash64FilePath()
        {
            return this.GetFilePath("temp.cdash64");
        }

        private string GetDataFilePath()
        {
            return this.GetFilePath(this.key + ".data");
        }

        private string GetCdash64FilePath()
        {
            return this.GetFilePath(this.key + ".cdash64");
        }

        private string GetFilePath(string fileName)
        {
            return Path.Combine(this.dirPath, fileName);
        }

        private void ClearFile(string filePath)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    fileInfo.Attributes = FileAttributes.Normal;
                    fileInfo.Delete();
                }
            }
            catch (Exception exception)
            {
                // Access denied is ignored, so a file that cannot be deleted stays and HasData may
                // still return true afterwards.
                if (exception is UnauthorizedAccessException)
                {
                    return;
                }

                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to clear download file item", exception);
            }
        }
    }
}
