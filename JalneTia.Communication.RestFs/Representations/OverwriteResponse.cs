using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The address to upload a file's new content to.
    /// </summary>
    public class OverwriteResponse
    {
        [JsonProperty("uploadURI")]
        public string UploadUri { get; set; }
    }
}
