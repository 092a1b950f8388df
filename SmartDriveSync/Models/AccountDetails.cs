namespace SmartDriveSync.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The account details.
    /// </summary>
    public class AccountDetails
    {
        #region Constructors

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the hashed uas account id.
        /// </summary>
        [JsonProperty("hashedUasAccountId")]
        public string HashedUasAccountId { get; set; }

        #endregion // Properties
    }
}
