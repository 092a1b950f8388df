using System.Collections.Generic;

namespace JalneTia.Communication.RestFs.Request
{
    /// <summary>
    /// One call to the server: the resource it addresses, its query parameters (each "name=value",
    /// unescaped), the etag headers already in quotes, and the JSON body, if any.
    /// </summary>
    public class RestFsRequest
    {
        public string ResourceId { get; set; }

        public IEnumerable<string> QueryParameters { get; set; }

        public string IfMatchHeader { get; set; }

        public string IfNoneMatchHeader { get; set; }

        public string Body { get; set; }
    }
}
