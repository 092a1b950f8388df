using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// One share of a folder: the guest it is for, its name and its address, whose last segment is
    /// the share token.
    /// </summary>
    public class ResourceShareData
    {
        [JsonProperty("guestEMail")]
        public string GuestEMail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("shareURI")]
        public string ShareUri { get; set; }
    }
}
