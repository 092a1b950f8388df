/*
 * Offers a mutable way to assemble a server-scan tree before turning it into immutable nodes. Each
 * property setter forwards to the matching Set method of the wrapped data and keeps the returned
 * instance. Children are collected as builders. Build then creates this node, recursively builds
 * each child in the order it was added, and attaches the children one at a time. Validation from
 * the data setters applies, so a null Name or a negative Size throws and leaves the builder's data
 * unchanged.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Node
{
    public class ServerScanNodeBuilder
    {
        /// <summary>
        /// Children are kept as builders rather than nodes, so a child can still be modified after
        /// being added, up to the moment Build runs.
        /// </summary>
        private readonly IList<ServerScanNodeBuilder> childBuilderList;
        /// <summary>
        /// Replaced by every setter, so it always holds the latest copy-on-write data instance.
        /// </summary>
        private IServerScanData data;

        public ServerScanNodeBuilder()
        {
            this.childBuilderList = new List<ServerScanNodeBuilder>();
            this.data = new ServerScanData();
        }

        public string Key
        {
            get
            {
                return this.data.Key;
            }
        }

        /// <summary>
        /// Stays true until ResourceType is set to exactly "file", because the default type is
        /// empty.
        /// </summary>
        public bool IsContainer
        {
            get
            {
                return this.data.IsContainer;
            }
        }

        public string Name
        {
            get
            {
                return this.data.Name;
            }

            set
            {
                // The reassignment is required because SetName may return a new instance;
                // discarding that return value would silently lose the change.
                this.data = this.data.SetName(value);
            }
        }

        public string MetaEtag
        {
            get
            {
                return this.data.MetaEtag;
            }

            set
            {
                this.data = this.data.SetMetaEtag(value);
            }
        }

        public string ResourceId
        {
            get
            {
                return this.data.ResourceId;
            }

            set
            {
                this.data = this.data.SetResourceId(value);
            }
        }

        public string ResourceType
        {
            get
            {
                return this.data.ResourceType;
            }

            set
            {
                this.data = this.data.SetResourceType(value);
            }
        }

        public string ContentEtag
        {
            get
            {
                return this.data.ContentEtag;
            }

            set
            {
                // Assigning null stores an empty string instead of throwing.
                this.data = this.data.SetContentEtag(value);
            }
        }

        public string DownloadUri
        {
            get
            {
                return this.data.DownloadUri;
            }

            set
            {
                // Null is accepted and stored here, unlike Name or MetaEtag.
                this.data = this.data.SetDownloadUri(value);
            }
        }

        public string ThumbnailUri
        {
            get
            {
                return this.data.ThumbnailUri;
            }

            set
            {
                this.data = this.data.SetThumbnailUri(value);
            }
        }


        public Utc CreatedTime
        {
            get
            {
                return this.data.CreatedTime;
            }

            set
            {
                this.data = this.data.SetCreatedTime(value);
            }
        }

        public Utc LastModifiedTime
        {
            get
            {
                return this.data.LastModifiedTime;
            }

            set
            {
                this.data = this.data.SetLastModifiedTime(value);
            }
        }

        public long Size
        {
            get
            {
                return this.data.Size;
            }

            set
            {
                this.data = this.data.SetSize(value);
            }
        }

        public bool IsNodeInfoVerifiedHint
        {
            get
            {
                return this.data.IsNodeInfoVerifiedHint;
            }

            set
            {
                this.data = this.data.SetIsNodeInfoVerifiedHint(value);
            }
        }

        public bool IsChildInfoVerifiedHint
        {
            get
            {
                return this.data.IsChildInfoVerifiedHint;
            }

            set
            {
                this.data = this.data.SetIsChildInfoVerifiedHint(value);
            }
        }

        public bool IsExcludedHint
        {
            get
            {
                return this.data.IsExcludedHint;
            }

            set
            {
                this.data = this.data.SetIsExcludedHint(value);
            }
        }

        /// <summary>
        /// Nothing is checked. Adding the same builder twice yields two child nodes built from it,
        /// and a null entry makes Build throw NullReferenceException.
        /// </summary>
        public void AddChild(ServerScanNodeBuilder childBuilder)
        {
            this.childBuilderList.Add(childBuilder);
        }

        /// <summary>
        /// Each call builds fresh nodes from the current state, so Build can be repeated after
        /// further changes. The recursion depth equals the depth of the tree.
        /// </summary>
        public IServerScanNode Build()
        {
            IServerScanNode node = new ServerScanNode(this.data);

            foreach (ServerScanNodeBuilder childBuilder in this.childBuilderList)
            {
                IServerScanNode childNode = childBuilder.Build();
                // AddChildNode returns the node to keep, so node is replaced on each step; keeping
                // the old reference would drop the child.
                node = node.AddChildNode(childNode);
            }

            return node;
        }
    }
}
