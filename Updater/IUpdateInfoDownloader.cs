#region using

using System.Threading;



#endregion



namespace Updater
{
    /// <summary>
    /// Provides operations to download the update info and update parameters
    /// </summary>
    public interface IUpdateInfoDownloader
    {
        /// <summary>
        /// Downloads the update info and parses it.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.IO.InvalidDataException">failed to parse update info</exception>
        UpdateInfo DownloadAndValidate(CancellationToken cancellationToken);
    }
}
