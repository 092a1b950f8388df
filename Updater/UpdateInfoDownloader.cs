using System;
using System.IO;
using System.Text;
using System.Threading; 
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Contracts.Json;



namespace Updater
{
    /// <summary>
    /// Provides operations to download the update info and update parameters
    /// </summary>
    public class UpdateInfoDownloader : IUpdateInfoDownloader
    {
        /// <summary>
        /// The file downloader, instance of FileDownloader in Generic Services
        /// </summary>
        private readonly IFileDownloader fileDownloader;
        /// <summary>
        /// The JSON service, instance of JsonService in Generic Services
        /// </summary>
        private readonly IJsonService jsonService;
        /// <summary>
        /// The update info URL, the address which points to the update information
        /// </summary>
        private readonly string updateInfoUrl;



        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInfoDownloader"/> class.
        /// </summary>
        /// <param name="fileDownloader">The file downloader, instance of FileDownloader in Generic Services</param>
        /// <param name="jsonService">The JSON service, instance of JsonService in Generic Services</param>
        /// <param name="updateInfoUrl">The update Information URL, the address which points to the update information</param>
        /// <exception cref="System.ArgumentNullException">
        /// fileDownloader
        /// or
        /// jsonService
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// updateInfoUrl must not be null or empty
        /// </exception>
        public UpdateInfoDownloader(IFileDownloader fileDownloader, IJsonService jsonService, string updateInfoUrl)
        {
            if (fileDownloader == null)
            {
                throw new ArgumentNullException("fileDownloader");
            }
            if (jsonService == null)
            {
                throw new ArgumentNullException("jsonService");
            }
            if (string.IsNullOrEmpty(updateInfoUrl))
            {
                throw new ArgumentException("updateInfoUrl must not be null or empty");
            }

            this.fileDownloader = fileDownloader;
            this.jsonService = jsonService;
            this.updateInfoUrl = updateInfoUrl;
        }



        /// <summary>
        /// Downloads the update info and parses it.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.IO.InvalidDataException">failed to parse update info</exception>
        public UpdateInfo DownloadAndValidate(CancellationToken cancellationToken)
        {
            string updateInfoJson = fileDownloader.DownloadToString(updateInfoUrl, Encoding.UTF8, cancellationToken);

            UpdateInfo updateInfo = jsonService.ParseJson<UpdateInfo>(updateInfoJson);

            if (updateInfo == null)
            {
                throw new InvalidDataException("failed to parse update info");
            }

            return updateInfo;
        }
    }
}
