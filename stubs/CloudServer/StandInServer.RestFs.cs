// Stand-in for the cloud file server (RestFS) and its sign-in services, for runs and tests on this
// machine; the real servers can't be had here. Not part of the product.
namespace CloudServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The RestFS API under /fs/{user}/ (user: the sign-in name without a trailing "@web.de", as
    /// the client sends it). Each call needs the headers X-UI-SESSION (a session from /uas) and
    /// X-UI-API-KEY (any value), else 401. Answers carry X-UI-TRAFFIC-HINT: REDUCE-REQUESTS while
    /// a session sends more than MaxRequestsPerSecond requests a second. Errors are plain HTTP
    /// statuses with a text reason. File content moves through the addresses handed out: PUT
    /// /ul/{token} (once; X-UI-CDASH64, if sent, must match the content) answers with the
    /// resource; GET /dl/{user}/{id}?token={contentETag} serves the content while it is current.
    /// </summary>
    public sealed partial class StandInServer
    {
        private const string TrashAlias = "TRASH";
        private const long FileSizeLimit = 2147483647;

        private readonly Dictionary<string, KeyValuePair<string, string>> uploads = new Dictionary<string, KeyValuePair<string, string>>();
        private readonly Dictionary<string, Queue<DateTime>> recentRequests = new Dictionary<string, Queue<DateTime>>();

        public int MaxRequestsPerSecond { get; set; } = 20;

        private static string ResourceUri(Node node)
        {
            return (node.ParentId == null ? "../resourceAlias/" : "../resource/") + node.Id;
        }

        private static JObject Status(HttpStatusCode status)
        {
            return new JObject { ["statusCode"] = (int)status, ["reason"] = status.ToString() };
        }

        private static void CheckIfMatch(Exchange exchange, Node node)
        {
            string ifMatch = exchange.Header("If-Match");
            if (ifMatch != null && ifMatch.Trim().Trim('"') != node.MetaEtag)
            {
                throw new HttpError(HttpStatusCode.PreconditionFailed, "the resource has changed");
            }
        }

        private static void CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == ".." || name.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                throw new HttpError(HttpStatusCode.BadRequest, "invalid name: " + name);
            }
        }

        private static void CheckFolder(Node node)
        {
            if (node.IsFile)
            {
                throw new HttpError(HttpStatusCode.Conflict, node.Name + " is a file");
            }
        }

        private void AddRestFsRoutes()
        {
            this.routes["fs"] = this.RestFs;
            this.routes["ul"] = this.Upload;
            this.routes["dl"] = this.Download;
        }

        private void RestFs(Exchange exchange)
        {
            string sessionId = exchange.Header("X-UI-SESSION");
            string userName = this.SessionUser(sessionId);
            if (string.IsNullOrEmpty(exchange.Header("X-UI-API-KEY")))
            {
                throw new HttpError(HttpStatusCode.Unauthorized, "API key missing");
            }

            string fsUserName = userName.EndsWith("@web.de", StringComparison.OrdinalIgnoreCase) ? userName.Substring(0, userName.Length - 7) : userName;
            if (exchange.Segments.Length < 3 || exchange.Segments[1] != fsUserName)
            {
                throw new HttpError(HttpStatusCode.Forbidden, "not this session's user");
            }

            this.HintTraffic(exchange, sessionId);
            string kind = exchange.Segments[2];
            if (kind == "userinfo")
            {
                this.UserInfo(exchange, userName);
                return;
            }

            AccountStorage storage = AccountStorage.Open(this.AccountFolder(userName));
            if (storage == null || exchange.Segments.Length < 4)
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such resource");
            }

            Node node = storage.Get(exchange.Segments[3]);
            if (kind != "resource" && (kind != "resourceAlias" || node.ParentId != null))
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such resource");
            }

            switch (exchange.Method + " " + string.Join("/", exchange.Segments.Skip(4)))
            {
                case "GET ":
                    this.List(exchange, storage, node, userName);
                    break;
                case "POST ":
                    this.StartOverwrite(exchange, node, userName);
                    break;
                case "PATCH ":
                    this.Update(exchange, storage, node);
                    break;
                case "POST children":
                    this.CreateChildren(exchange, storage, node, userName);
                    break;
                case "POST children/move":
                    this.Move(exchange, storage, node);
                    break;
                case "GET share":
                case "POST share":
                case "DELETE share":
                    this.ShareRequest(exchange, storage, node);
                    break;
                default:
                    throw new HttpError(HttpStatusCode.MethodNotAllowed, "not served here");
            }
        }

        private void HintTraffic(Exchange exchange, string sessionId)
        {
            Queue<DateTime> times;
            if (!this.recentRequests.TryGetValue(sessionId, out times))
            {
                this.recentRequests[sessionId] = times = new Queue<DateTime>();
            }

            DateTime now = DateTime.UtcNow;
            times.Enqueue(now);
            while (now - times.Peek() > TimeSpan.FromSeconds(1))
            {
                times.Dequeue();
            }

            if (times.Count > this.MaxRequestsPerSecond)
            {
                exchange.Response.Headers["X-UI-TRAFFIC-HINT"] = "REDUCE-REQUESTS";
            }
        }

        /// <summary>
        /// GET userinfo: 404 until the storage exists. POST userinfo creates it; both answer 200
        /// with the quota, which the client's quota provider takes as a valid account.
        /// </summary>
        private void UserInfo(Exchange exchange, string userName)
        {
            string folder = this.AccountFolder(userName);
            AccountStorage storage = AccountStorage.Open(folder);
            if (exchange.Method == "POST" && storage == null)
            {
                storage = AccountStorage.Create(folder);
            }
            else if (exchange.Method != "GET" && exchange.Method != "POST")
            {
                throw new HttpError(HttpStatusCode.MethodNotAllowed, "not served here");
            }
            else if (storage == null)
            {
                throw new HttpError(HttpStatusCode.NotFound, "the user has no storage yet");
            }

            var contentSize = new JObject { ["current"] = storage.UsedBytes, ["max"] = this.ReadAccount(userName)["quota"] };
            exchange.Json(HttpStatusCode.OK, new JObject
            {
                ["quotas"] = new JObject { ["contentSize"] = contentSize },
                ["limits"] = new JObject { ["fileSize"] = FileSizeLimit }
            });
        }

        /// <summary>
        /// The resource, with a page of its children (query offset, length) for a folder; 304 when
        /// If-None-Match holds its metaETag. option=win32props adds the times, option=download
        /// the download address of files.
        /// </summary>
        private void List(Exchange exchange, AccountStorage storage, Node node, string userName)
        {
            string ifNoneMatch = exchange.Header("If-None-Match");
            if (ifNoneMatch != null && ifNoneMatch.Trim().Trim('"') == node.MetaEtag)
            {
                exchange.Send(HttpStatusCode.NotModified, "application/json", new byte[0]);
                return;
            }

            int offset;
            int length;
            int.TryParse(exchange.QueryValue("offset"), out offset);
            if (!int.TryParse(exchange.QueryValue("length"), out length))
            {
                length = 1000;
            }

            JObject json = this.Describe(exchange, node, userName);
            if (!node.IsFile)
            {
                json["ui:fs"]["children"] = new JArray(storage.Children(node).Skip(offset).Take(length).Select(child => this.Describe(exchange, child, userName)));
            }

            exchange.Json(HttpStatusCode.OK, json);
        }

        private JObject Describe(Exchange exchange, Node node, string userName)
        {
            var json = new JObject
            {
                ["ui:fs"] = new JObject
                {
                    ["name"] = node.Name,
                    ["metaETag"] = node.MetaEtag,
                    ["resourceType"] = node.Type,
                    ["resourceURI"] = ResourceUri(node),
                    ["contentETag"] = node.ContentEtag,
                    ["size"] = node.Size
                }
            };
            List<string> options = exchange.Query.Where(pair => pair.Key == "option").Select(pair => pair.Value).ToList();
            if (options.Contains("win32props"))
            {
                json["ui:win32"] = new JObject { ["creationMillis"] = node.CreationMillis, ["lastModificationMillis"] = node.ModificationMillis };
            }

            if (options.Contains("download") && node.IsFile)
            {
                string downloadUri = exchange.Origin + "/dl/" + Uri.EscapeDataString(userName) + "/" + node.Id + "?token=" + node.ContentEtag;
                json["ui:link"] = new JObject { ["downloadURI"] = downloadUri, ["thumbnailURL"] = null };
            }

            return json;
        }

        private string NewUploadUri(Exchange exchange, string userName, Node node)
        {
            string token = Guid.NewGuid().ToString("N");
            this.uploads[token] = new KeyValuePair<string, string>(userName, node.Id);
            return exchange.Origin + "/ul/" + token;
        }

        /// <summary>
        /// POST resource/{id}: an upload address for the file's new content, if If-Match holds.
        /// </summary>
        private void StartOverwrite(Exchange exchange, Node node, string userName)
        {
            if (!node.IsFile)
            {
                throw new HttpError(HttpStatusCode.Conflict, node.Name + " is a folder");
            }

            CheckIfMatch(exchange, node);
            exchange.Json(HttpStatusCode.OK, new JObject { ["uploadURI"] = this.NewUploadUri(exchange, userName, node) });
        }

        /// <summary>
        /// PATCH resource/{id}: {"update": {"ui:fs": {"name": ...}, "ui:win32": {...}}}; a taken
        /// name gives 409.
        /// </summary>
        private void Update(Exchange exchange, AccountStorage storage, Node node)
        {
            CheckIfMatch(exchange, node);
            JObject update = exchange.ReadJson()["update"] as JObject;
            if (update == null)
            {
                throw new HttpError(HttpStatusCode.BadRequest, "no update");
            }

            var name = (string)update["ui:fs"]?["name"];
            if (name != null && name != node.Name)
            {
                CheckName(name);
                Node parent = node.ParentId == null ? null : storage.Get(node.ParentId);
                if (parent == null || storage.Child(parent, name) != null)
                {
                    throw new HttpError(HttpStatusCode.Conflict, "the name is taken: " + name);
                }

                storage.Move(node, parent, name);
            }

            JToken win32 = update["ui:win32"];
            if (win32 != null)
            {
                node.CreationMillis = (long?)win32["creationMillis"] ?? node.CreationMillis;
                node.ModificationMillis = (long?)win32["lastModificationMillis"] ?? node.ModificationMillis;
                storage.Changed(node);
            }

            exchange.Json(HttpStatusCode.OK, new JObject { [ResourceUri(node)] = Status(HttpStatusCode.OK) });
        }

        /// <summary>
        /// POST children: [{"path", "resourceType", "forceOverwrite"}], answered per path: 201 for
        /// a new one, 200 for a folder that exists or a file to be overwritten (forceOverwrite),
        /// each with its Location and, for a file, the upload address. Any other taken name: 409.
        /// </summary>
        private void CreateChildren(Exchange exchange, AccountStorage storage, Node parent, string userName)
        {
            CheckFolder(parent);
            var entries = exchange.ReadJson() as JArray ?? new JArray();
            var answer = new JObject();
            foreach (JToken entry in entries)
            {
                var path = (string)entry["path"];
                var type = (string)entry["resourceType"];
                CheckName(path);
                if (type != Node.File && type != Node.Container)
                {
                    throw new HttpError(HttpStatusCode.BadRequest, "invalid resourceType: " + type);
                }

                Node child = storage.Child(parent, path);
                HttpStatusCode status = HttpStatusCode.OK;
                if (child == null)
                {
                    child = storage.Create(parent, path, type);
                    status = HttpStatusCode.Created;
                }
                else if (child.Type != type || (child.IsFile && !((bool?)entry["forceOverwrite"] ?? false)))
                {
                    throw new HttpError(HttpStatusCode.Conflict, "exists: " + path);
                }

                JObject result = Status(status);
                result["headers"] = new JObject { ["Location"] = ResourceUri(child) };
                result["entity"] = child.IsFile ? new JObject { ["uploadURI"] = this.NewUploadUri(exchange, userName, child) } : new JObject();
                answer[path] = result;
            }

            exchange.Json(HttpStatusCode.OK, answer);
        }

        /// <summary>
        /// POST children/move: a JSON array of resource addresses, whose last segment is the id. A
        /// taken name gives 409, except in the trash, which finds a free one.
        /// </summary>
        private void Move(Exchange exchange, AccountStorage storage, Node destination)
        {
            CheckFolder(destination);
            var sources = exchange.ReadJson() as JArray ?? new JArray();
            var answer = new JObject();
            foreach (JToken source in sources)
            {
                var sourceUri = (string)source;
                Node node = storage.Get(sourceUri.Split('?')[0].Split('/').Last());
                if (node.ParentId == null || storage.IsWithin(destination, node))
                {
                    throw new HttpError(HttpStatusCode.Conflict, "cannot move " + node.Name + " there");
                }

                string name = node.Name;
                Node taken = storage.Child(destination, name);
                for (int number = 2; taken != null && taken != node && destination.Id == TrashAlias; number++)
                {
                    name = Path.GetFileNameWithoutExtension(node.Name) + " (" + number + ")" + Path.GetExtension(node.Name);
                    taken = storage.Child(destination, name);
                }

                if (taken != null && taken != node)
                {
                    throw new HttpError(HttpStatusCode.Conflict, "the name is taken: " + name);
                }

                if (taken == null)
                {
                    storage.Move(node, destination, name);
                }

                answer[sourceUri] = Status(HttpStatusCode.OK);
            }

            exchange.Json(HttpStatusCode.OK, answer);
        }

        /// <summary>
        /// GET share: the folder's shares, 404 when it has none. POST share: [{"guestEMail",
        /// "name", "permission", ...}] shares it, answered per guest with its shareURI
        /// "share/{token}". DELETE share: drops its shares.
        /// </summary>
        private void ShareRequest(Exchange exchange, AccountStorage storage, Node node)
        {
            if (exchange.Method == "POST")
            {
                CheckFolder(node);
                var answer = new JObject();
                foreach (JToken entry in exchange.ReadJson() as JArray ?? new JArray())
                {
                    var guest = (string)entry["guestEMail"];
                    Share share = node.Shares.FirstOrDefault(s => s.GuestEMail == guest);
                    JObject result = Status(share == null ? HttpStatusCode.Created : HttpStatusCode.OK);
                    if (share == null)
                    {
                        share = new Share { GuestEMail = guest, Token = Guid.NewGuid().ToString("N") };
                        node.Shares.Add(share);
                    }

                    share.Name = (string)entry["name"];
                    share.Permission = (string)entry["permission"];
                    result["entity"] = ShareJson(share);
                    answer[guest] = result;
                }

                storage.Save();
                exchange.Json(HttpStatusCode.OK, answer);
                return;
            }

            if (node.Shares.Count == 0)
            {
                throw new HttpError(HttpStatusCode.NotFound, node.Name + " is not shared");
            }

            if (exchange.Method == "GET")
            {
                exchange.Json(HttpStatusCode.OK, new JArray(node.Shares.Select(ShareJson)));
                return;
            }

            node.Shares.Clear();
            storage.Save();
            exchange.Text(HttpStatusCode.OK, string.Empty);
        }

        private static JObject ShareJson(Share share)
        {
            return new JObject { ["guestEMail"] = share.GuestEMail, ["name"] = share.Name, ["shareURI"] = "share/" + share.Token, ["permission"] = share.Permission };
        }

        /// <summary>
        /// PUT /ul/{token}: the file's new content. 400 when it does not match X-UI-CDASH64, 507
        /// when it would pass the account's quota.
        /// </summary>
        private void Upload(Exchange exchange)
        {
            KeyValuePair<string, string> target;
            if (exchange.Method != "PUT" || exchange.Segments.Length < 2 || !this.uploads.TryGetValue(exchange.Segments[1], out target))
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such upload address");
            }

            this.uploads.Remove(exchange.Segments[1]);
            string folder = this.AccountFolder(target.Key);
            AccountStorage storage = AccountStorage.Open(folder);
            Node node = storage.Get(target.Value);
            string tempPath = Path.Combine(folder, "upload.tmp");
            string contentEtag;
            long size;
            using (var sha256 = SHA256.Create())
            using (var file = new FileStream(tempPath, FileMode.Create))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = exchange.Request.InputStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    sha256.TransformBlock(buffer, 0, read, null, 0);
                    file.Write(buffer, 0, read);
                }

                sha256.TransformFinalBlock(buffer, 0, 0);
                contentEtag = AccountStorage.ContentEtag(sha256.Hash);
                size = file.Length;
            }

            string cdash = exchange.Header("X-UI-CDASH64");
            bool mismatch = cdash != null && cdash != contentEtag;
            if (mismatch || storage.UsedBytes - node.Size + size > (long)this.ReadAccount(target.Key)["quota"])
            {
                File.Delete(tempPath);
                throw mismatch
                    ? new HttpError(HttpStatusCode.BadRequest, "the content does not match X-UI-CDASH64")
                    : new HttpError((HttpStatusCode)507, "the storage is full");
            }

            string path = storage.DiskPath(node);
            File.Delete(path);
            File.Move(tempPath, path);
            node.ContentEtag = contentEtag;
            node.Size = size;
            storage.Changed(node);
            exchange.Json(HttpStatusCode.OK, this.Describe(exchange, node, target.Key));
        }

        private void Download(Exchange exchange)
        {
            AccountStorage storage = exchange.Segments.Length < 3 || this.ReadAccount(exchange.Segments[1]) == null
                ? null
                : AccountStorage.Open(this.AccountFolder(exchange.Segments[1]));
            if (storage == null)
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such content");
            }

            this.SendContent(exchange, storage, exchange.Segments[2]);
        }

        /// <summary>
        /// The file's content, when the token is its current contentETag.
        /// </summary>
        private void SendContent(Exchange exchange, AccountStorage storage, string id)
        {
            Node node = storage.Get(id);
            if (!node.IsFile || node.ContentEtag != exchange.QueryValue("token"))
            {
                throw new HttpError(HttpStatusCode.NotFound, "no such content");
            }

            exchange.SendFile(storage.DiskPath(node), "application/octet-stream");
        }
    }
}
