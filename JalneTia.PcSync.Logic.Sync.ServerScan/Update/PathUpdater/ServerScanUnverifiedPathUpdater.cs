/*
 * Updates the target at the end of a selected path by having the server inspector read that
 * resource. It then merges the result with the old node and its direct children, reusing old
 * children whose etag is unchanged and already verified. The root is inspected with its last etag,
 * and a not-modified answer keeps the old node and only marks it verified. A target missing on the
 * server is dropped by returning null, and the parents given to PostProcessParentNode are then
 * marked unverified. A missing root is rethrown instead.
 */
using NLog;
using System;
using System.Text;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using System.Collections.Generic;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathUpdater
{
    public class ServerScanUnverifiedPathUpdater : AbstractPathUpdater<IServerScanNode>
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerInspector serverInspector;
        /// <summary>
        /// Set once the target is found missing; it is never reset, but the factory builds a new
        /// updater for each path update.
        /// </summary>
        private bool mustUnverifyParents;

        #endregion Fields

        #region Constructors

        public ServerScanUnverifiedPathUpdater(IEnumerable<IServerScanNode> oldNodes, IServerInspector serverInspector)
            : base(oldNodes)
        {
            if (serverInspector == null) { throw new ArgumentNullException("serverInspector"); }

            this.serverInspector = serverInspector;

            mustUnverifyParents = false;
        }

        #endregion Constructors

        #region AbstractPathUpdater

        protected override IServerScanNode UpdateTargetNode(IServerScanNode oldTarget)
        {
            // The server path is built from the keys of the old path nodes, as shown in
            // GetTargetPath.
            Context context = new Context(GetTargetPath());
            bool isNodeRoot = IsNodeRoot(oldTarget);

            IServerScanNode newTarget;
            try
            {
                Resource resource = new Resource(oldTarget.Data.ResourceType, oldTarget.Data.ResourceId);

                // Only the root with a known etag is inspected conditionally; every other target
                // is read in full.
                if (isNodeRoot && !string.IsNullOrEmpty(oldTarget.Data.MetaEtag))
                {
                    newTarget = serverInspector.InspectResource(context, resource, oldTarget.Data.MetaEtag);
                }
                else
                {
                    newTarget = serverInspector.InspectResource(context, resource);
                }
            }
            catch (OperationRestartNotFoundException)
            {
                LogTextForNode("target not found", oldTarget);

                // The root cannot be dropped from its own tree, so the not-found exception passes
                // up to the scanner's restart handling.
                if (isNodeRoot)
                {
                    throw;
                }

                mustUnverifyParents = true;
                return null;
            }
            catch (NotModifiedSyncException)
            {
                Logger.Debug("node not modified");

                // The old node and its subtree are kept as they are, and only the node-verified
                // hint is set.
                IServerScanData dataWithIntactOldData = oldTarget.Data;
                dataWithIntactOldData = dataWithIntactOldData.SetIsNodeInfoVerifiedHint(true);
                return oldTarget.SetData(dataWithIntactOldData);
            }

            IServerScanNode updatedNode = UpdateNodeUntilDepth1(newTarget, oldTarget);

            LogTextForNode("target updated", oldTarget);

            return updatedNode;
        }

        #endregion AbstractPathUpdater

        #region Private Methods

        protected override IServerScanNode PostProcessParentNode(IServerScanNode updatedParentNode, IServerScanNode updatedChildNode)
        {
            if (mustUnverifyParents)
            {
                IServerScanData unverifiedData = updatedParentNode.Data;
                unverifiedData = unverifiedData.SetIsNodeInfoVerifiedHint(false);
                unverifiedData = unverifiedData.SetIsChildInfoVerifiedHint(false);
                updatedParentNode = updatedParentNode.SetData(unverifiedData);
            }

            return updatedParentNode;
        }

        private static void LogTextForNode(string text, IServerScanNode node)
        {
            IServerScanData data = node.Data;
            Logger.Debug(text + "; type: " + data.ResourceType + ", id: " + data.ResourceId);
        }

        private bool IsNodeRoot(IServerScanNode node)
        {
            // The type is compared without regard to case, but the id must be exactly "ROOT",
            // which is what the scanner sets on its root.
            return node.Data.ResourceType.ToLowerInvariant().Equals(ResourceType.Aliascontainer.ToString().ToLowerInvariant())
                && node.Data.ResourceId.Equals("ROOT");
        }

        /// <summary>Loads node and its direct children [depth: 1]</summary>
        private IServerScanNode UpdateNodeUntilDepth1(IServerScanNode inspectedNode, IServerScanNode oldNode)
        {
            if (!inspectedNode.IsContainer)
            {
                return UpdateNodeUntilDepth0(inspectedNode, oldNode);
            }

            // A container gets both verified hints and keeps its old exclusion hint. Its children
            // are rebuilt from the inspected list only, so children the server no longer lists
            // disappear.
            IServerScanNode result = new ServerScanNode(inspectedNode.Data
                .SetIsNodeInfoVerifiedHint(true)
                .SetIsChildInfoVerifiedHint(true)
                .SetIsExcludedHint(oldNode.Data.IsExcludedHint));

            List<IServerScanNode> childNodes = new List<IServerScanNode>();
            foreach (IServerScanNode inspectedChildNode in inspectedNode.ChildNodesValues)
            {
                // Old children are looked up by key, and only when the old node was also a
                // container.
                IServerScanNode oldChildNode = oldNode.IsContainer
                    ? oldNode.TryGetChildNode(inspectedChildNode.Key)
                    : null;
                IServerScanNode updatedChildNode = UpdateNodeUntilDepth0(inspectedChildNode, oldChildNode);

                childNodes.Add(updatedChildNode);
            }

            result = result.AddChildNodeCollection(childNodes);
            return result;
        }

        /// <summary>Loads only node itself [depth: 0]</summary>
        private IServerScanNode UpdateNodeUntilDepth0(IServerScanNode inspectedNode, IServerScanNode oldNode)
        {
            IServerScanData data = inspectedNode.Data;

            // A child that is new on the server has no old subtree to keep, so it starts as a
            // verified leaf.
            if (oldNode == null)
            {
                data = data.SetIsNodeInfoVerifiedHint(true);
                return new ServerScanNode(data);
            }

            // An unchanged etag on a node that was already verified keeps the whole old node,
            // including its subtree.
            if (oldNode.Data.IsNodeInfoVerifiedHint && oldNode.Data.MetaEtag.Equals(inspectedNode.Data.MetaEtag))
            {
                return oldNode;
            }

            // A changed container keeps its old children with the new data; the verified hint
            // stays as the inspector returned it, and the exclusion hint is carried over.
            if (inspectedNode.IsContainer && oldNode.IsContainer)
            {
                data = data.SetIsExcludedHint(oldNode.Data.IsExcludedHint);
                return oldNode.SetData(data);
            }

            // Files, and nodes that changed between file and container, are replaced by a verified
            // node without the old children.
            data = data.SetIsNodeInfoVerifiedHint(true);
            return new ServerScanNode(data);
        }

        private string GetTargetPath()
        {
            // Index 0 is the root, so the old nodes [root, A, B] give "/A/B", and the root alone
            // gives "/".
            int nodeCount = OldNodes.Count;
            if (nodeCount == 0)
            {
                throw new InvalidOperationException("at least one node expected");
            }
            if (1 == nodeCount)
            {
                return "/";
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 1; i < OldNodes.Count; i++) // 0 is super root
            {
                builder.Append("/");
                builder.Append(OldNodes[i].Key);
            }

            return builder.ToString();
        }

        #endregion Private Methods
    }
}
