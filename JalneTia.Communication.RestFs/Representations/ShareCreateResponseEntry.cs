using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The answer for one created share, keyed by the guest in the answer of a share post.
    /// </summary>
    public class ShareCreateResponseEntry
    {
        [JsonProperty("entity")]
        public ResourceShareData Entity { get; set; }
    }
}
