// Stand-in for the cloud file server (RestFS) and its sign-in services, for runs and tests on this
// machine; the real servers can't be had here. Not part of the product.
namespace CloudServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// One HTTP listener on 127.0.0.1 that hands each request to the route named by the first
    /// segment of its path. Each service (sign-in, RestFS, ...) adds its routes in the
    /// constructor; requests are served one at a time.
    /// </summary>
    public sealed partial class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Action<Exchange>> routes = new Dictionary<string, Action<Exchange>>();
        private readonly object sync = new object();

        public StandInServer(int port, string dataFolder)
        {
            this.BaseUri = "http://127.0.0.1:" + port;
            this.DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            this.AddLoginRoutes();
            this.AddRestFsRoutes();
            this.AddUpdateRoutes();
        }

        public string BaseUri { get; }

        public string DataFolder { get; }

        public void Start()
        {
            this.listener.Prefixes.Add(this.BaseUri + "/");
            this.listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }

                ThreadPool.QueueUserWorkItem(state => this.Serve(new Exchange(context)));
            }
        }

        private void Serve(Exchange exchange)
        {
            try
            {
                Action<Exchange> route;
                if (exchange.Segments.Length == 0 || !this.routes.TryGetValue(exchange.Segments[0], out route))
                {
                    throw new HttpError(HttpStatusCode.NotFound, "no such address");
                }

                lock (this.sync)
                {
                    route(exchange);
                }
            }
            catch (HttpError error)
            {
                exchange.Text(error.Status, error.Message);
            }
            catch (Exception ex)
            {
                exchange.Text(HttpStatusCode.InternalServerError, ex.Message);
            }
            finally
            {
                exchange.Close();
            }
        }
    }

    /// <summary>
    /// Ends a request with its status and a plain-text reason.
    /// </summary>
    public sealed class HttpError : Exception
    {
        public HttpError(HttpStatusCode status, string message)
            : base(message)
        {
            this.Status = status;
        }

        public HttpStatusCode Status { get; }
    }

    /// <summary>
    /// One request and its response.
    /// </summary>
    public sealed class Exchange
    {
        private readonly HttpListenerContext context;
        private bool answered;

        public Exchange(HttpListenerContext context)
        {
            this.context = context;
            this.Segments = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            this.Query = ParsePairs(context.Request.Url.Query.TrimStart('?'));
        }

        public string Method => this.context.Request.HttpMethod;

        /// <summary>
        /// The path's segments, unescaped.
        /// </summary>
        public string[] Segments { get; }

        /// <summary>
        /// The query's name and value pairs, unescaped, in order; a name may come more than once.
        /// </summary>
        public List<KeyValuePair<string, string>> Query { get; }

        /// <summary>
        /// Scheme, host and port this request came to, for the addresses handed out.
        /// </summary>
        public string Origin => this.context.Request.Url.GetLeftPart(UriPartial.Authority);

        public HttpListenerRequest Request => this.context.Request;

        public HttpListenerResponse Response => this.context.Response;

        /// <summary>
        /// Decodes a query or form value: '+' stands for a space.
        /// </summary>
        public static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        /// <summary>
        /// The name and value pairs of a query or form body, unescaped, in order.
        /// </summary>
        public static List<KeyValuePair<string, string>> ParsePairs(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => new KeyValuePair<string, string>(Unescape(pair[0]), pair.Length > 1 ? Unescape(pair[1]) : string.Empty))
                .ToList();
        }

        public string QueryValue(string name)
        {
            return this.Query.Where(pair => pair.Key == name).Select(pair => pair.Value).FirstOrDefault();
        }

        public string Header(string name)
        {
            return this.context.Request.Headers[name];
        }

        public string ReadBody()
        {
            using (var reader = new StreamReader(this.context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public JToken ReadJson()
        {
            try
            {
                return JToken.Parse(this.ReadBody());
            }
            catch (Exception ex)
            {
                throw new HttpError(HttpStatusCode.BadRequest, "body is not JSON: " + ex.Message);
            }
        }

        public void Json(HttpStatusCode status, JToken json)
        {
            this.Send(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None)));
        }

        public void Text(HttpStatusCode status, string text)
        {
            this.Send(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public void Send(HttpStatusCode status, string contentType, byte[] body)
        {
            if (this.Begin(status, contentType, body.Length))
            {
                this.context.Response.OutputStream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        /// Sets the status and length, once; after true the caller writes the body to
        /// Response.OutputStream.
        /// </summary>
        public bool Begin(HttpStatusCode status, string contentType, long length)
        {
            if (this.answered)
            {
                return false;
            }

            this.answered = true;
            this.context.Response.StatusCode = (int)status;
            this.context.Response.ContentType = contentType;
            this.context.Response.ContentLength64 = length;
            return true;
        }

        /// <summary>
        /// Answers 200 with the file as the body.
        /// </summary>
        public void SendFile(string path, string contentType)
        {
            using (var file = File.OpenRead(path))
            {
                if (this.Begin(HttpStatusCode.OK, contentType, file.Length))
                {
                    file.CopyTo(this.context.Response.OutputStream);
                }
            }
        }

        public void Close()
        {
            try
            {
                this.context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }
    }
}
