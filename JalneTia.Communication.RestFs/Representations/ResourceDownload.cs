/*
 * Holds the download and thumbnail addresses of a resource, read from its ui:link object.
 */
using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    public class ResourceDownload
    {
        [JsonProperty("downloadURI")]
        public string DownloadUri { get; set; }

        [JsonProperty("thumbnailURL")]
        public string ThumbnailUri { get; set; }
    }
}
