/*
 * Refreshes the target node of a selected path by inspecting the matching file or directory
 * through the client inspector, then gives the result a new etag. For a directory, the old child
 * nodes whose keys the inspection still reports are passed to the inspected node, so retained
 * children keep their earlier data and subtrees. Any inspection exception turns into a failed copy
 * of the old node with a retry time fifteen units ahead. While the base class rebuilds ancestors,
 * each parent copies its updated child's etag, so a change is visible all the way up to the root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP2101:MethodMustNotContainMoreLinesThan",
        Justification = "Reviewed.")]
    public class FileSystemInspectionPathUpdater : AbstractPathUpdater<IClientScanNode>
    {
        /// <summary>
        /// Passed to Utc.Add to push the retry time of a failed node past the current time.
        /// </summary>
        private const uint ErrorRetryDelaySeconds = 15;

        private readonly ITimeProvider timeProvider;
        private readonly IUniqueStringGenerator etagGenerator;
        private readonly IClientInspector clientInspector;

        public FileSystemInspectionPathUpdater(
            IEnumerable<IClientScanNode> oldNodes,
            ITimeProvider timeProvider,
            IUniqueStringGenerator etagGenerator,
            IClientInspector clientInspector)
            : base(oldNodes)
        {
            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }

            if (etagGenerator == null)
            {
                throw new ArgumentNullException("etagGenerator");
            }

            if (clientInspector == null)
            {
                throw new ArgumentNullException("clientInspector");
            }

            this.timeProvider = timeProvider;
            this.etagGenerator = etagGenerator;
            this.clientInspector = clientInspector;
        }

        protected override IClientScanNode UpdateTargetNode(IClientScanNode oldTarget)
        {
            // The path is built from OldNodes, so it matches the nodes the base class holds, not
            // the inspected result.
            var nodePath = this.GetTargetNodePath();

            // Non-container nodes are inspected as files and containers as directories, based on
            // the old node's kind.
            if (!oldTarget.IsContainer)
            {
                return this.UpdateTargetNodeForFile(oldTarget, nodePath);
            }

            return this.UpdateTargetNodeForDir(oldTarget, nodePath);
        }

        protected override IClientScanNode PostProcessParentNode(
            IClientScanNode updatedParentNode,
            IClientScanNode updatedChildNode)
        {
            // A null child leaves the parent untouched, with no etag change.
            if (updatedChildNode == null)
            {
                return updatedParentNode;
            }

            // Copying the child's fresh etag makes every ancestor on the path change when the
            // target does.
            var updatedData = updatedParentNode.Data.SetEtag(updatedChildNode.Data.Etag);

            return updatedParentNode.SetData(updatedData);
        }

        private NodePath GetTargetNodePath()
        {
            var result = new NodePath("/");

            // Index 0 is the root and is represented by "/"; for OldNodes root, "docs", "a.txt"
            // the keys "docs" then "a.txt" are appended.
            for (var i = 1; i < this.OldNodes.Count; i++)
            {
                result = result.AppendName(this.OldNodes[i].Key);
            }

            return result;
        }

        private IClientScanNode UpdateTargetNodeForDir(
            IClientScanNode oldTarget,
            NodePath nodePath)
        {
            var context = new Context(nodePath.ToString());

            IClientScanNode targetNode;
            // Any exception type is caught, so a failed inspection never leaves this method by
            // throwing.
            try
            {
                targetNode = this.clientInspector.InspectDirectory(context, nodePath);
            }
            catch (Exception ex)
            {
                return this.CreateFailedTargetNode(oldTarget, ex);
            }

            var updatedData = targetNode.Data;
            // Each successful inspection gets a new etag, even if nothing on disk changed.
            updatedData = updatedData.SetEtag(this.etagGenerator.GetNext());
            targetNode = targetNode.SetData(updatedData);

            // Holds old child nodes whose keys still exist in the inspected node; old children the
            // inspection no longer reports are left out.
            var keptChildNodes = new List<IClientScanNode>();
            foreach (var oldChild in oldTarget.ChildNodesValues)
            {
                var key = oldChild.Key;
                var updatedChild = targetNode.TryGetChildNode(key);

                if (updatedChild != null)
                {
                    // The old child, not the inspected one, is kept so its previously scanned data
                    // and subtree survive.
                    keptChildNodes.Add(oldChild);
                }
            }

            targetNode = targetNode.UpdateChildNodeCollection(keptChildNodes);

            return targetNode;
        }

        private IClientScanNode UpdateTargetNodeForFile(
            IClientScanNode oldTarget,
            NodePath nodePath)
        {
            var context = new Context(nodePath.ToString());

            IClientScanNode targetNode;
            try
            {
                targetNode = this.clientInspector.InspectFile(context, nodePath);
            }
            catch (Exception ex)
            {
                return this.CreateFailedTargetNode(oldTarget, ex);
            }

            var updatedData = targetNode.Data;
            updatedData = updatedData.SetEtag(this.etagGenerator.GetNext());
            targetNode = targetNode.SetData(updatedData);

            return targetNode;
        }

        private IClientScanNode CreateFailedTargetNode(IClientScanNode oldTarget, Exception ex)
        {
            // The exception's full type name, such as "System.IO.IOException", is recorded as the
            // error name.
            var errorName = ex.GetType().ToString();
            var data = oldTarget.Data;

            // The failed node also gets a new etag so ancestors see the change.
            data = data.SetEtag(this.etagGenerator.GetNext());

            // Retry time is current UTC plus ErrorRetryDelaySeconds, the time FailedPathSelector
            // later compares against.
            var retryTime = new Utc(DateTime.UtcNow).Add(ErrorRetryDelaySeconds);
            data = data.SetToFailed(retryTime, errorName);

            // Only the data is replaced; the old node's children and key are kept.
            return oldTarget.SetData(data);
        }
    }
}
