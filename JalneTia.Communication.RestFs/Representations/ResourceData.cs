using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The resource id is the last segment of ResourceUri. Children is null for a file, and for a
    /// container holds one page of its children.
    /// </summary>
    public class ResourceData
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("metaETag")]
        public string MetaEtag { get; set; }

        [JsonProperty("resourceType")]
        public string ResourceType { get; set; }

        [JsonProperty("resourceURI")]
        public string ResourceUri { get; set; }

        [JsonProperty("contentETag")]
        public string ContentETag { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("children")]
        public List<ResourceDataWrapper> Children { get; set; }
    }
}
