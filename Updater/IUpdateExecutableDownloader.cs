#region using

using System;
using System.Threading;



#endregion



namespace Updater
{
    /// <summary>
    /// Provides operations to download the update executable
    /// </summary>
    public interface IUpdateExecutableDownloader
    {
        /// <summary>
        /// Performs the streaming download of the update executable and validates its checksum.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file</param>
        /// <param name="md5Hash">The MD5 hash.</param>
        /// <param name="version">The version.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.IO.InvalidDataException">downloaded file is not checksum valid</exception>
        /// <exception cref="System.IO.InvalidDataException">md5 does not match</exception>
        void DownloadAndValidate(string sourceFileName, string md5Hash, Version version, CancellationToken cancellationToken);
    }
}
