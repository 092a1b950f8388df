/*
 * Converts in both directions between node trees and their serializable form, recursing through
 * children. Fields map one to one, times go through their Utc string form, and the hints become 0
 * or 1. Null maps to null either way, and children are read or written only for containers.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository
{
    public class ServerScanNodeSerializer : IServerScanNodeSerializer
    {
        public IServerScanNode SerialToNormal(ServerScanNodeSerial nodeSerial)
        {
            if (nodeSerial == null)
            {
                return null;
            }

            // A null Name, MetaEtag, ResourceType or ResourceId, or a negative Size, makes one of
            // these setters throw, while a null ContentEtag becomes empty. DownloadUri,
            // ThumbnailUri and IsExcludedHint are not read here, so they keep their defaults after
            // loading.
            IServerScanData data =
                new ServerScanData()
                    .SetName(nodeSerial.Name)
                    .SetMetaEtag(nodeSerial.MetaEtag)
                    .SetResourceType(nodeSerial.ResourceType)
                    .SetResourceId(nodeSerial.ResourceId)
                    .SetContentEtag(nodeSerial.ContentEtag)
                    .SetCreatedTime(Utc.Parse(nodeSerial.UtcCreated))
                    .SetLastModifiedTime(Utc.Parse(nodeSerial.UtcLastModified))
                    .SetSize(nodeSerial.Size)
                    .SetIsNodeInfoVerifiedHint(0 != nodeSerial.IsNodeInfoVerifiedHint)
                    .SetIsChildInfoVerifiedHint(0 != nodeSerial.IsChildInfoVerifiedHint);

            IServerScanNode node = new ServerScanNode(data);

            // Container status comes from ResourceType alone, so a stored "file" entry ignores any
            // ChildNodes it carries.
            if (node.IsContainer)
            {
                var childNodeList = new List<IServerScanNode>();

                foreach (ServerScanNodeSerial childNodeSerial in nodeSerial.ChildNodes)
                {
                    IServerScanNode childNode = this.SerialToNormal(childNodeSerial);
                    childNodeList.Add(childNode);
                }

                // A null entry in ChildNodes becomes a null element in this list.
                node = node.AddChildNodeCollection(childNodeList);
            }

            return node;
        }

        public ServerScanNodeSerial NormalToSerial(IServerScanNode node)
        {
            if (node == null)
            {
                return null;
            }

            var nodeSerial = new ServerScanNodeSerial();

            IServerScanData data = node.Data;

            nodeSerial.Name = data.Name;
            nodeSerial.MetaEtag = data.MetaEtag;
            nodeSerial.ResourceType = data.ResourceType;
            nodeSerial.ResourceId = data.ResourceId;
            nodeSerial.ContentEtag = data.ContentEtag;
            // Round-tripping requires Utc.Parse to accept exactly what ToString produces.
            nodeSerial.UtcCreated = data.CreatedTime.ToString();
            nodeSerial.UtcLastModified = data.LastModifiedTime.ToString();
            nodeSerial.Size = data.Size;
            nodeSerial.IsNodeInfoVerifiedHint = data.IsNodeInfoVerifiedHint ? 1 : 0;
            nodeSerial.IsChildInfoVerifiedHint = data.IsChildInfoVerifiedHint ? 1 : 0;

            // For non-containers, ChildNodes is left at whatever value a new ServerScanNodeSerial
            // has.
            if (node.IsContainer)
            {
                nodeSerial.ChildNodes = new List<ServerScanNodeSerial>();

                foreach (IServerScanNode childNode in node.ChildNodesValues)
                {
                    nodeSerial.ChildNodes.Add(this.NormalToSerial(childNode));
                }
            }

            return nodeSerial;
        }
    }
}
