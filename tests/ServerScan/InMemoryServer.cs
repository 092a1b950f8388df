using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;

namespace Tests.ServerScan
{
    /// <summary>
    /// The server tree behind IServerInspector, kept in memory: 018's ServerInspector, which reads
    /// it from the server, is not in the build yet. It answers as that inspector does: the resource
    /// with its direct children, NotModified for the meta etag it already has, NotFound for an
    /// unknown id.
    /// </summary>
    internal class InMemoryServer : IServerInspector
    {
        private readonly Dictionary<string, IServerScanData> dataById = new Dictionary<string, IServerScanData>();
        private readonly Dictionary<string, List<string>> childIdsById = new Dictionary<string, List<string>>();
        private int inspectionCount;

        public InMemoryServer()
        {
            Add(null, string.Empty, "aliascontainer", "ROOT", 0);
        }

        public int InspectionCount
        {
            get { return inspectionCount; }
        }

        public void Add(string parentId, string name, string resourceType, string id, long size)
        {
            dataById[id] = new ServerScanData().SetName(name).SetResourceType(resourceType).SetResourceId(id)
                .SetMetaEtag(id + "-etag").SetSize(size);
            childIdsById[id] = new List<string>();
            if (parentId != null)
            {
                childIdsById[parentId].Add(id);
            }
        }

        public IServerScanNode InspectResource(IContext context, Resource resource)
        {
            return InspectResource(context, resource, null);
        }

        public IServerScanNode InspectResource(IContext context, Resource resource, string resourceMetaETag)
        {
            Interlocked.Increment(ref inspectionCount);
            IServerScanData data;
            if (!dataById.TryGetValue(resource.Id, out data))
            {
                throw new OperationRestartNotFoundException(context, "not found", null);
            }

            if (data.MetaEtag == resourceMetaETag)
            {
                throw new NotModifiedSyncException(context, "not modified", null);
            }

            return new ServerScanNode(data).AddChildNodeCollection(
                childIdsById[resource.Id].Select(childId => (IServerScanNode)new ServerScanNode(dataById[childId])));
        }

        public IServerScanNode InspectFileResourceForDownloadData(IContext context, Resource resource)
        {
            return InspectResource(context, resource);
        }
    }
}
