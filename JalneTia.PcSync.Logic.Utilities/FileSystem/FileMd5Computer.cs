namespace JalneTia.PcSync.Logic.Utilities.FileSystem
{
    using System;
    using System.Security.Cryptography;
    using System.Threading;

    using Contracts.FileSystem;

    /// <summary>
    /// MD5 of a local file's content.
    /// </summary>
    public class FileMd5Computer : IFileMd5Computer
    {
        public byte[] ComputeToBytes(string localFilePath, CancellationToken cancellationToken)
        {
            // A new MD5 instance on every call. ComputeFileHash disposes it.
            return StreamChunks.ComputeFileHash(MD5.Create(), localFilePath, cancellationToken);
        }

        public string ComputeToBase64(string localFilePath, CancellationToken cancellationToken)
        {
            // The 16-byte digest becomes a 24-character Base64 string ending in "==".
            return Convert.ToBase64String(this.ComputeToBytes(localFilePath, cancellationToken));
        }

        /// <summary>
        /// Two lowercase digits per byte.
        /// </summary>
        public string ComputeToHex(string localFilePath, CancellationToken cancellationToken)
        {
            // BitConverter gives "AB-CD-…". With the hyphens removed and lowercased, the result is
            // 32 characters.
            return BitConverter.ToString(this.ComputeToBytes(localFilePath, cancellationToken)).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
