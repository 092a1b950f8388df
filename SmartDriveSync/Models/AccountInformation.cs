namespace SmartDriveSync.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The account information.
    /// </summary>
    public class AccountInformation
    {
        #region Constructors

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        [JsonProperty("details")]
        public AccountDetails Details { get; set; }

        #endregion // Properties
    }
}
