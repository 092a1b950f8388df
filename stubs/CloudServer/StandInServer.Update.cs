// Stand-in for the update server and the usage-tracking server, for runs and tests on this
// machine; the real servers can't be had here. Not part of the product.
namespace CloudServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;

    /// <summary>
    /// The update server: GET /update/{name} serves the file of that name from UpdateFolder (the
    /// update info JSON and the setup files, as the release put them there), 404 for a missing
    /// one. The tracking server: GET /track/... records the request (TrackedRequests, and a line
    /// in DataFolder/tracking.log) and answers 200 with no body.
    /// </summary>
    public sealed partial class StandInServer
    {
        private readonly List<TrackedRequest> trackedRequests = new List<TrackedRequest>();

        /// <summary>
        /// The folder the update files are served from, DataFolder/update.
        /// </summary>
        public string UpdateFolder { get; private set; }

        /// <summary>
        /// The tracking requests received so far, oldest first.
        /// </summary>
        public IList<TrackedRequest> TrackedRequests
        {
            get
            {
                lock (this.sync)
                {
                    return this.trackedRequests.ToList();
                }
            }
        }

        private void AddUpdateRoutes()
        {
            this.UpdateFolder = Path.Combine(this.DataFolder, "update");
            this.routes["update"] = this.UpdateFile;
            this.routes["track"] = this.Track;
        }

        private void UpdateFile(Exchange exchange)
        {
            if (exchange.Method != "GET")
            {
                throw new HttpError(HttpStatusCode.MethodNotAllowed, "only GET");
            }

            string name = exchange.Segments.Length == 2 ? exchange.Segments[1] : null;
            CheckName(name);
            string path = Path.Combine(this.UpdateFolder, name);
            if (!File.Exists(path))
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such file: " + name);
            }

            string contentType = name.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json; charset=utf-8" : "application/octet-stream";
            exchange.SendFile(path, contentType);
        }

        private void Track(Exchange exchange)
        {
            if (exchange.Method != "GET")
            {
                throw new HttpError(HttpStatusCode.MethodNotAllowed, "only GET");
            }

            var request = new TrackedRequest(exchange.Request.Url.PathAndQuery, exchange.Query, exchange.Header("User-Agent"));
            this.trackedRequests.Add(request);
            File.AppendAllText(Path.Combine(this.DataFolder, "tracking.log"), request.UserAgent + " " + request.PathAndQuery + Environment.NewLine);
            exchange.Text(HttpStatusCode.OK, string.Empty);
        }
    }

    /// <summary>
    /// One tracking GET as the stand-in received it.
    /// </summary>
    public sealed class TrackedRequest
    {
        public TrackedRequest(string pathAndQuery, List<KeyValuePair<string, string>> query, string userAgent)
        {
            this.PathAndQuery = pathAndQuery;
            this.Query = query;
            this.UserAgent = userAgent;
        }

        /// <summary>
        /// The path and query as sent, still escaped.
        /// </summary>
        public string PathAndQuery { get; }

        /// <summary>
        /// The query's name and value pairs, unescaped, in order.
        /// </summary>
        public List<KeyValuePair<string, string>> Query { get; }

        public string UserAgent { get; }
    }
}
