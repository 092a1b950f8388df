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
    using Newtonsoft.Json;

    /// <summary>
    /// One resource of an account's storage. Times are milliseconds since the Unix epoch.
    /// </summary>
    public sealed class Node
    {
        public const string File = "file";
        public const string Container = "container";
        public const string AliasContainer = "aliascontainer";

        public string Id { get; set; }

        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string MetaEtag { get; set; }

        public string ContentEtag { get; set; }

        public long Size { get; set; }

        public long CreationMillis { get; set; }

        public long ModificationMillis { get; set; }

        public List<Share> Shares { get; set; } = new List<Share>();

        [JsonIgnore]
        public bool IsFile => this.Type == File;
    }

    public sealed class Share
    {
        public string GuestEMail { get; set; }

        public string Name { get; set; }

        public string Token { get; set; }

        public string Permission { get; set; }
    }

    /// <summary>
    /// An account's storage: the two alias folders ROOT and TRASH, with the files and folders
    /// under them kept as real files and folders in the account's folder (ROOT/..., TRASH/...)
    /// and their ids, etags, times and shares in storage.json. A change gives the changed
    /// resource and each folder above it, up to its alias, a new metaETag. A file's contentETag
    /// is the URL-safe Base64 SHA-256 of its bytes, without padding.
    /// </summary>
    public sealed class AccountStorage
    {
        private readonly string folder;
        private readonly string stateFile;
        private readonly State state;

        private AccountStorage(string folder, State state)
        {
            this.folder = folder;
            this.stateFile = Path.Combine(folder, "storage.json");
            this.state = state;
        }

        /// <summary>
        /// The account's storage, or null when it was not created yet.
        /// </summary>
        public static AccountStorage Open(string folder)
        {
            string stateFile = Path.Combine(folder, "storage.json");
            return System.IO.File.Exists(stateFile)
                ? new AccountStorage(folder, JsonConvert.DeserializeObject<State>(System.IO.File.ReadAllText(stateFile)))
                : null;
        }

        public static AccountStorage Create(string folder)
        {
            var storage = new AccountStorage(folder, new State());
            foreach (string alias in new[] { "ROOT", "TRASH" })
            {
                storage.state.Nodes.Add(new Node { Id = alias, Name = alias, Type = Node.AliasContainer, MetaEtag = NewEtag() });
                Directory.CreateDirectory(Path.Combine(folder, alias));
            }

            storage.Save();
            return storage;
        }

        public static string ContentEtag(byte[] sha256)
        {
            return Convert.ToBase64String(sha256).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        public long UsedBytes => this.state.Nodes.Where(node => node.IsFile).Sum(node => node.Size);

        /// <summary>
        /// The resource with this id (an alias is its own id); 404 when there is none.
        /// </summary>
        public Node Get(string id)
        {
            Node node = this.state.Nodes.FirstOrDefault(n => n.Id == id);
            if (node == null)
            {
                throw new HttpError(HttpStatusCode.NotFound, "no resource " + id);
            }

            return node;
        }

        public List<Node> Children(Node parent)
        {
            return this.state.Nodes.Where(n => n.ParentId == parent.Id).OrderBy(n => n.Name, StringComparer.Ordinal).ToList();
        }

        public Node Child(Node parent, string name)
        {
            return this.state.Nodes.FirstOrDefault(n => n.ParentId == parent.Id && n.Name == name);
        }

        public string DiskPath(Node node)
        {
            return Path.Combine(this.folder, Path.Combine(this.SelfAndAncestors(node).Reverse().Select(n => n.Name).ToArray()));
        }

        /// <summary>
        /// Creates an empty file or a folder; the caller checked that the name is free.
        /// </summary>
        public Node Create(Node parent, string name, string type)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var node = new Node { Id = (++this.state.LastId).ToString(), ParentId = parent.Id, Name = name, Type = type, CreationMillis = now, ModificationMillis = now };
            this.state.Nodes.Add(node);
            if (node.IsFile)
            {
                System.IO.File.WriteAllBytes(this.DiskPath(node), new byte[0]);
                node.ContentEtag = ContentEtag(SHA256.Create().ComputeHash(new byte[0]));
            }
            else
            {
                Directory.CreateDirectory(this.DiskPath(node));
            }

            this.Changed(node);
            return node;
        }

        /// <summary>
        /// Moves and renames; the caller checked that the name is free in the new parent and that
        /// the new parent is not inside the node.
        /// </summary>
        public void Move(Node node, Node newParent, string newName)
        {
            string oldPath = this.DiskPath(node);
            Node oldParent = this.Get(node.ParentId);
            node.ParentId = newParent.Id;
            node.Name = newName;
            string newPath = this.DiskPath(node);
            if (node.IsFile)
            {
                System.IO.File.Move(oldPath, newPath);
            }
            else
            {
                Directory.Move(oldPath, newPath);
            }

            this.Touch(oldParent);
            this.Changed(node);
        }

        /// <summary>
        /// Records a change of the node: it and every folder above it get a new metaETag, and the
        /// storage is saved.
        /// </summary>
        public void Changed(Node node)
        {
            this.Touch(node);
            this.Save();
        }

        private void Touch(Node node)
        {
            foreach (Node n in this.SelfAndAncestors(node))
            {
                n.MetaEtag = NewEtag();
            }
        }

        /// <summary>
        /// True when the node is the folder or lies below it.
        /// </summary>
        public bool IsWithin(Node node, Node folder)
        {
            return this.SelfAndAncestors(node).Contains(folder);
        }

        public void Save()
        {
            System.IO.File.WriteAllText(this.stateFile, JsonConvert.SerializeObject(this.state, Formatting.Indented));
        }

        private IEnumerable<Node> SelfAndAncestors(Node node)
        {
            for (Node n = node; n != null; n = n.ParentId == null ? null : this.Get(n.ParentId))
            {
                yield return n;
            }
        }

        private static string NewEtag()
        {
            return Guid.NewGuid().ToString("N");
        }

        private sealed class State
        {
            public long LastId { get; set; }

            public List<Node> Nodes { get; set; } = new List<Node>();
        }
    }
}
