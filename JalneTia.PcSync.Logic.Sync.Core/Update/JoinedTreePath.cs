/*
 * Holds one path of joined nodes, from the tree root to a target. Each joined node may carry a
 * client-scan node, a server-scan node, both or neither. From this path it reads the target's scan
 * data, builds the parent path, and builds a path rooted at "/" for the client side and for the
 * server side. The path methods skip the root. For each later node they use the name from the side
 * asked for, then the other side's name, then the joined node's own name.
 */
using System;
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Update
{
    public class JoinedTreePath : IJoinedTreePath
    {
        private readonly List<IJoinedNode> nodesList;

        public JoinedTreePath(IEnumerable<IJoinedNode> nodes)
        {
            // The path keeps its own list, so later changes to the caller's sequence do not change
            // it.
            nodesList = new List<IJoinedNode>(nodes);
            var size = nodesList.Count;

            // Rejecting an empty path here lets GetTarget and ParentTreePath index the last
            // element without checking.
            if (size == 0)
            {
                throw new InvalidOperationException("path must have at least 1 node");
            }
        }

        public IJoinedTreePath ParentTreePath()
        {
            // Drops the last node, so [root, A, B] gives [root, A]. On a path holding only the
            // root the range is empty and the constructor throws InvalidOperationException.
            return new JoinedTreePath(nodesList.GetRange(0, nodesList.Count - 1));
        }

        public IJoinedNode GetTarget()
        {
            return nodesList[nodesList.Count - 1];
        }

        public IClientScanData GetClientScanNodeData()
        {
            return GetTarget().Data.ClientScanNode.Data;
        }

        public IServerScanData GetServerScanNodeData()
        {
            return GetTarget().Data.ServerScanNode.Data;
        }

        public NodePath GetClientNodePath()
        {
            var path = new NodePath("/");

            // Index 0 is the root and is already shown by "/". For [root, A(client "Docs", server
            // "docs"), B(client none, server "x.txt")] this gives "/Docs/x.txt".
            for (var i = 1; i < nodesList.Count; i++)
            {
                var nodeData = nodesList[i].Data;

                var clientNode = nodeData.ClientScanNode;
                if (clientNode != null)
                {
                    path = path.AppendName(clientNode.Data.Name);
                    continue;
                }

                var serverNode = nodeData.ServerScanNode;
                if (serverNode != null)
                {
                    path = path.AppendName(serverNode.Data.Name);
                }
                else
                {
                    path = path.AppendName(nodeData.Name);
                }
            }
            return path;
        }

        public NodePath GetServerNodePath()
        {
            var path = new NodePath("/");

            // Same as the client loop but checks the server node first. The example above gives
            // "/docs/x.txt".
            for (var i = 1; i < nodesList.Count; i++)
            {
                var nodeData = nodesList[i].Data;

                var serverNode = nodeData.ServerScanNode;
                if (serverNode != null)
                {
                    path = path.AppendName(serverNode.Data.Name);
                    continue;
                }

                var clientNode = nodeData.ClientScanNode;
                if (clientNode != null)
                {
                    path = path.AppendName(clientNode.Data.Name);
                }
                else
                {
                    path = path.AppendName(nodeData.Name);
                }
            }
            return path;
        }
    }
}
