/*
 * Maps content etags to file items inside a Download subdirectory of a given parent directory, and
 * creates that directory on construction. GetFileItem turns the etag into a file-name key and
 * hands the directory and key to a DownloadFileItem. ClearAll empties the directory but keeps the
 * directory itself. Directory failures are rethrown as SessionStopSyncDirNotReadyException, except
 * that an UnauthorizedAccessException while clearing ends the call without an error.
 */
namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;

    /// <summary>
    /// Manages the download area.
    /// </summary>
    public class DownloadArea : IDownloadArea
    {
        private const string DirName = "Download";

        private readonly string dirPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadArea"/> class.
        /// </summary>
        /// <param name="parentDirPath">
        /// the path of the parent directory
        /// </param>
        public DownloadArea(string parentDirPath)
        {
            if (string.IsNullOrEmpty(parentDirPath))
            {
                throw new ArgumentException("value must not be null or empty", "parentDirPath");
            }

            this.dirPath = Path.Combine(parentDirPath, DirName);

            try
            {
                if (!Directory.Exists(this.dirPath))
                {
                    Directory.CreateDirectory(this.dirPath);
                }
            }
            catch (Exception exception)
            {
                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to create download area directory", exception);
            }
        }

        /// <summary>
        /// Creates or returns an existing download file item
        /// </summary>
        /// <exception cref="ArgumentException">
        /// value must not be null or empty
        /// </exception>
        /// <param name="contentEtag">the content etag</param>
        /// <returns>
        /// The file item
        /// </returns>
        public IDownloadFileItem GetFileItem(string contentEtag)
        {
            if (string.IsNullOrEmpty(contentEtag))
            {
                throw new ArgumentException("value must not be null or empty", "contentEtag");
            }

            // The same etag always yields the same key, so repeated calls address the same files
            // on disk.
            var key = GetKey(contentEtag);
            return new DownloadFileItem(this.dirPath, key);
        }

        /// <summary>
        /// deletes all file items of this download area
        /// </summary>
        public void ClearAll()
        {
            try
            {
                DeleteDirectoryContent(new DirectoryInfo(this.dirPath), false);
            }
            catch (Exception exception)
            {
                // Access denial stops clearing where it was reached. Files already deleted stay
                // deleted and the rest remain in place.
                if (exception is UnauthorizedAccessException)
                {
                    return;
                }

                throw new SessionStopSyncDirNotReadyException(new Context(), "failed to clear download area directory", exception);
            }
        }

        private static void DeleteDirectoryContent(DirectoryInfo dirInfo, bool alsoDeleteDirectory)
        {
            // Attributes are reset to Normal before deleting, so read-only files and directories
            // can also be removed.
            dirInfo.Attributes = FileAttributes.Normal;

            var fileInfos = dirInfo.GetFiles();
            foreach (var fileInfo in fileInfos)
            {
                fileInfo.Attributes = FileAttributes.Normal;
                fileInfo.Delete();
            }

            var subDirInfos = dirInfo.GetDirectories();
            foreach (var subDirInfo in subDirInfos)
            {
                // Subdirectories are emptied recursively and then deleted themselves; only the
                // top-level download directory is kept.
                DeleteDirectoryContent(subDirInfo, true);
            }

            if (alsoDeleteDirectory)
            {
                dirInfo.Delete();
            }
        }

        private static string GetKey(string contentEtag)
        {
            // Etags that look like an unpadded base64 256-bit value get a shorter hex key, and
            // every other etag falls back to hex-encoding its UTF-16 bytes. The two different
            // prefixes keep these two key sets apart.
            var key = TryGetKeyFromBase64Encoded256Bit(contentEtag);
            if (key != null)
            {
                return key;
            }

            var keyBuilder = new StringBuilder();
            keyBuilder.Append("hex-");
            // Example: etag "ab" becomes the little-endian UTF-16 bytes 61 00 62 00, giving the
            // key "hex-61006200". The key holds only the prefix and hex digits, so any etag
            // becomes a usable file name.
            foreach (var contentByte in Encoding.Unicode.GetBytes(contentEtag))
            {
                keyBuilder.Append(contentByte.ToString("x2", CultureInfo.InvariantCulture));
            }

            return keyBuilder.ToString();
        }

        private static string TryGetKeyFromBase64Encoded256Bit(string base64Encoded256Bit)
        {
            // 32 bytes encode to 44 base64 characters, the last of which is one '=' pad. Without
            // the pad they are 43 characters, so any other length cannot be such a value.
            if (base64Encoded256Bit.Length != 43)
            {
                return null;
            }

            try
            {
                // URL-safe characters are mapped back to the standard alphabet and the pad is
                // restored before decoding. A valid input yields 32 bytes, which gives the prefix
                // plus 64 hex digits.
                var hashBytes = Convert.FromBase64String(base64Encoded256Bit.Replace('-', '+').Replace('_', '/') + "=");

                var keyBuilder = new StringBuilder();
                keyBuilder.Append("hex256bit-");
                foreach (var sha256By in hashBytes)
                {
                    keyBuilder.Append(sha256By.ToString("x2", CultureInfo.InvariantCulture));
                }

                return keyBuilder.ToString();
            }
            catch (Exception exception)
            {
                // An InvalidOperationException is passed on to the caller. Any other failure, such
                // as a FormatException for characters outside the alphabet, makes the etag use the
                // plain hex key instead.
                if (exception is InvalidOperationException)
                {
                    throw;
                }

                return null;
            }
        }
    }
}
