using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// Times in milliseconds since the Unix epoch.
    /// </summary>
    public class ResourceDataWin32
    {
        [JsonProperty("creationMillis")]
        public long CreationMillis { get; set; }

        [JsonProperty("lastModificationMillis")]
        public long ModificationMillis { get; set; }
    }
}
