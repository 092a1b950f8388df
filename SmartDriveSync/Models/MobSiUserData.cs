namespace SmartDriveSync.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The user data.
    /// </summary>
    public class MobSiUserData
    {
        #region Constructors

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the accountid.
        /// </summary>
        [JsonProperty("accountId")]
        public string Accountid { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        #endregion // Properties
    }
}
