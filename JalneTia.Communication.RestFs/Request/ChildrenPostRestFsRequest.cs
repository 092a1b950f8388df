/*
 * Request carrying a list of resource entries, each serialized by Json.NET under the keys path,
 * forceOverwrite and resourceType.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Request
{
    public class ResourceDataForPost
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("forceOverwrite")]
        public bool ForceOverwrite { get; set; }

        [JsonProperty("resourceType")]
        public string ResourceType { get; set; }
    }

    public class ChildrenPostRestFsRequest : RestFsRequest
    {
        public ChildrenPostRestFsRequest()
        {
            // Starts empty so entries can be added directly, though the public setter allows
            // replacing the list.
            ResourceList = new List<ResourceDataForPost>();
        }

        public List<ResourceDataForPost> ResourceList { get; set; }
    }
}
