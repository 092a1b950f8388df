/*
 * Share settings for a resource that Json.NET serializes under the keys guestEMail, name,
 * permission, pin and unmountable; permission takes a SharePermission value.
 */
using Newtonsoft.Json;
using JalneTia.Communication.RestFs.Representations;

namespace JalneTia.Communication.RestFs.Request
{
    public class ResourceShareDataForPost
    {
        [JsonProperty("guestEMail")]
        public string GuestEMail { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("permission")]
        public SharePermission Permission { get; set; }
        [JsonProperty("pin")]
        public string Pin { get; set; }
        [JsonProperty("unmountable")]
        public bool Unmountable { get; set; }
    }
}
