using System.Net;
using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The answer for one created child, keyed by its name in the answer of a children post:
    /// StatusCode 201 means created, 200 that it existed. Location gives the new resource, and for
    /// a file Entity gives the address to upload its content to.
    /// </summary>
    public class UploadResponseEntry
    {
        [JsonProperty("statusCode")]
        public HttpStatusCode StatusCode { get; set; }

        [JsonProperty("headers")]
        public UploadResponseHeaders Headers { get; set; }

        [JsonProperty("entity")]
        public UploadResponseEntity Entity { get; set; }
    }

    public class UploadResponseHeaders
    {
        [JsonProperty("Location")]
        public string Location { get; set; }
    }

    public class UploadResponseEntity
    {
        [JsonProperty("uploadURI")]
        public string UploadUri { get; set; }
    }
}
