/*
 * Offers a mutable, property-style way to assemble a tree of immutable client scan nodes. Each
 * builder holds the latest immutable data value and keeps a list of child builders. Every setter
 * or state call replaces that value with whatever the matching Set method returns. Build then
 * turns the whole builder tree into nodes recursively, depth-first, attaching children in the
 * order they were added.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Node
{
    /// <summary>
    /// Builder for <see cref="IClientScanNode"/>.
    /// </summary>
    public class ClientScanNodeBuilder
    {
        /// <summary>
        /// Holds child builders by reference. They are read only at Build time, so edits made to a
        /// child before Build show up in the result.
        /// </summary>
        private readonly IList<ClientScanNodeBuilder> childBuilderList;

        /// <summary>
        /// The current immutable snapshot. It is reassigned rather than mutated, which is why nodes
        /// built earlier keep their own values.
        /// </summary>
        private IClientScanData data;

        /// <summary>
        /// Starts from ClientScanData's defaults, so a fresh builder builds an Undefined,
        /// empty-named, non-directory leaf.
        /// </summary>
        public ClientScanNodeBuilder()
        {
            childBuilderList = new List<ClientScanNodeBuilder>();
            data = new ClientScanData();
        }

        /// <see cref="IClientScanData.Key"/>
        public string Key
        {
            get
            {
                return data.Key;
            }
        }

        /// <see cref="IClientScanData.IsContainer"/>
        public bool IsContainer
        {
            get
            {
                return data.IsContainer;
            }
        }

        /// <see cref="IClientScanData.Name"/>
        public string Name
        {
            get
            {
                return data.Name;
            }

            set
            {
                // A null value makes SetName throw before the assignment, so data stays as it was;
                // the same holds for the other reference-typed setters below.
                data = data.SetName(value);
            }
        }

        /// <see cref="IClientScanData.Etag"/>
        public string Etag
        {
            get
            {
                return data.Etag;
            }

            set
            {
                data = data.SetEtag(value);
            }
        }

        /// <see cref="IClientScanData.CreatedTime"/>
        public Utc CreatedTime
        {
            get
            {
                return data.CreatedTime;
            }

            set
            {
                data = data.SetCreatedTime(value);
            }
        }

        /// <see cref="IClientScanData.LastModifiedTime"/>
        public Utc LastModifiedTime
        {
            get
            {
                return data.LastModifiedTime;
            }

            set
            {
                data = data.SetLastModifiedTime(value);
            }
        }

        /// <see cref="IClientScanData.IsDir"/>
        public bool IsDir
        {
            get
            {
                return data.IsDir;
            }

            set
            {
                data = data.SetIsDir(value);
            }
        }

        /// <see cref="IClientScanData.Size"/>
        public long Size
        {
            get
            {
                return data.Size;
            }

            set
            {
                // A negative size throws ArgumentException from SetSize and leaves data unchanged.
                data = data.SetSize(value);
            }
        }

        /// <see cref="IClientScanData.Cdash64"/>
        public string Cdash64
        {
            get
            {
                return data.Cdash64;
            }

            set
            {
                data = data.SetCdash64(value);
            }
        }

        /// <see cref="IClientScanData.StateHint"/>
        public ClientScanDataState StateHint
        {
            get
            {
                return data.StateHint;
            }
        }

        /// <see cref="IClientScanData.ErrorRetryTimeHint"/>
        public Utc ErrorRetryTimeHint
        {
            get
            {
                return data.ErrorRetryTimeHint;
            }
        }

        /// <see cref="IClientScanData.ErrorRetryCountHint"/>
        public uint ErrorRetryCountHint
        {
            get
            {
                return data.ErrorRetryCountHint;
            }
        }

        /// <see cref="IClientScanData.ErrorTypeHint"/>
        public string ErrorTypeHint
        {
            get
            {
                return data.ErrorTypeHint;
            }
        }

        public void SetToUndefined()
        {
            data = data.SetToUndefined();
        }

        public void SetToInspected()
        {
            data = data.SetToInspected();
        }

        public void SetToFailed(Utc errorRetryTime, string errorType)
        {
            // Each call increments the retry count, so two failures in a row leave
            // ErrorRetryCountHint at 2.
            data = data.SetToFailed(errorRetryTime, errorType);
        }

        public void AddChild(ClientScanNodeBuilder childBuilder)
        {
            // Appends without checks; the child is used only when Build runs, in the order of
            // these calls.
            childBuilderList.Add(childBuilder);
        }

        /// <summary>
        /// Creates a node from this builder. Ignores any changes made to this builder after calling Build().
        /// </summary>
        public IClientScanNode Build()
        {
            // Starts from a childless node holding the current snapshot.
            IClientScanNode rootNode = new ClientScanNode(data);

            foreach (var builder in childBuilderList)
            {
                var childNode = builder.Build();
                // AddChildNode's result replaces rootNode, so the returned node is the one that
                // includes the child; keeping the old reference would lose it.
                rootNode = rootNode.AddChildNode(childNode);
            }

            return rootNode;
        }
    }
}
