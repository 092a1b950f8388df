namespace SmartDriveSync.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The MobSi.
    /// </summary>
    public class MobSi
    {
        #region Constructors

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        [JsonProperty("UserData")]
        public MobSiUserData UserData { get; set; }

        #endregion // Properties
    }
}
