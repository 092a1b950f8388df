namespace SmartDriveSync.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Pacs Response.
    /// </summary>
    public class PacsResponse
    {
        #region Constructors

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets MobSI.
        /// </summary>
        [JsonProperty("MobSI")]
        public MobSi MobSi { get; set; }

        #endregion // Properties
    }
}
