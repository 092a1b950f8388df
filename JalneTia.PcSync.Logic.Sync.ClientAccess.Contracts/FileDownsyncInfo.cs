/*
 * Holds the outcome for one downloaded file: its name and whether it was added or replaced, both
 * set once in the constructor and read-only afterwards.
 */
using System.Diagnostics.Contracts;

namespace JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts
{
    /// <summary>
    /// Audit info about a file after downsync has been performed on that file.
    /// </summary>
    public class FileDownsyncInfo
    {
        #region Constructors and Destructors

        public FileDownsyncInfo(string fileName, SyncResult result)
        {
            // A null or empty name throws, so every instance has a usable file name; the result
            // value is not checked.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new System.ArgumentException("must not be null or empty", "fileName");
            }

            this.FileName = fileName;
            this.Result = result;
        }

        #endregion

        #region Public Properties

        public string FileName { get; private set; }

        public SyncResult Result { get; private set; }

        #endregion

        public enum SyncResult
        {
            Added,

            Replaced,
        }
    }
}
