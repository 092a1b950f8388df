using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// One resource as the server describes it: its file-system data, its download links (only
    /// when asked for) and its Windows times (only when asked for).
    /// </summary>
    public class ResourceDataWrapper
    {
        [JsonProperty("ui:fs")]
        public ResourceData UiFs { get; set; }

        [JsonProperty("ui:link")]
        public ResourceDownload UiLink { get; set; }

        [JsonProperty("ui:win32")]
        public ResourceDataWin32 UiWin32 { get; set; }
    }
}
