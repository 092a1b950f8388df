namespace JalneTia.PcSync.Logic.Utilities.FileSystem
{
    using System.Security.Cryptography;
    using System.Threading;

    using Contracts.FileSystem;

    /// <summary>
    /// The content hash of a local file: SHA-256 of its bytes, the 32 bytes a Cdash holds.
    /// </summary>
    public class FileCdashComputer : IFileCdashComputer
    {
        public Cdash ComputeCdash(string localFilePath, CancellationToken cancellationToken)
        {
            return new Cdash(StreamChunks.ComputeFileHash(SHA256.Create(), localFilePath, cancellationToken));
        }
    }
}
