namespace SmartDriveSync.Models
{
    using System.Net;
    using CommunicationDefinitions.Interfaces;

    /// <summary>
    /// Encapsulates information about used and available storage space.
    /// </summary>
    public class QuotaInformation : IQuotaInformation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QuotaInformation"/> class.
        /// </summary>
        public QuotaInformation()
        {
            this.UsedSpace = 0;
            this.MaxSpace = 0;
            this.MaxFileSize = 0;
            // default(HttpStatusCode) is 0, which no HTTP response carries. RestFsQuotaProvider
            // leaves it at 0, with all sizes at 0, when no HTTP status was obtained.
            this.StatusCode = default(HttpStatusCode);
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the currently used storage space.
        /// </summary>
        public ulong UsedSpace { get; set; }

        /// <summary>
        /// Gets the total storage space.
        /// </summary>
        public ulong MaxSpace { get; set; }

        /// <summary>
        /// Gets the maximum allowed file size.
        /// </summary>
        public ulong MaxFileSize { get; set; }

        /// <summary>
        /// Gets the HTTP status code of the request used to create this instance.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        #endregion // Properties
    }
}
