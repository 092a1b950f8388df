/*
 * Handles a finished node task on a path: the target may lose one named child, then is reset to
 * undefined with a new etag. Each rebuilt ancestor copies its child's etag, so the reset is
 * visible up to the root. Resetting to undefined is what lets the undefined-path selector find the
 * node again for rescanning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater
{
    [SuppressMessage(
        "StyleCopPlus.StyleCopPlusRules",
        "SP2101:MethodMustNotContainMoreLinesThan",
        Justification = "Reviewed.")]
    public class NodeTaskPathUpdater : AbstractPathUpdater<IClientScanNode>
    {
        private readonly IUniqueStringGenerator etagGenerator;
        /// <summary>
        /// Null or empty means no child is removed.
        /// </summary>
        private readonly string keyOfTargetChildToDelete;

        public NodeTaskPathUpdater(
            IEnumerable<IClientScanNode> oldNodes,
            string keyOfTargetChildToDelete,
            IUniqueStringGenerator etagGenerator)
            : base(oldNodes)
        {
            if (etagGenerator == null)
            {
                throw new ArgumentNullException("etagGenerator");
            }

            this.keyOfTargetChildToDelete = keyOfTargetChildToDelete;
            this.etagGenerator = etagGenerator;
        }

        protected override IClientScanNode UpdateTargetNode(IClientScanNode oldTarget)
        {
            var returnNode = oldTarget;

            // A key absent from the target is ignored rather than treated as an error.
            if (!string.IsNullOrEmpty(this.keyOfTargetChildToDelete) && oldTarget.ChildNodesKeys.Contains(this.keyOfTargetChildToDelete))
            {
                returnNode = returnNode.RemoveChildNode(this.keyOfTargetChildToDelete);
            }

            // The reset happens whether or not a child was removed.
            return this.ResetNode(returnNode);
        }

        protected override IClientScanNode PostProcessParentNode(
            IClientScanNode updatedParentNode,
            IClientScanNode updatedChildNode)
        {
            // Takes the etag from the updated child, which always carries a fresh etag from
            // ResetNode.
            var updatedData = updatedParentNode.Data.SetEtag(updatedChildNode.Data.Etag);

            return updatedParentNode.SetData(updatedData);
        }

        /// <summary>
        /// Clears the node's state to undefined first, then assigns a new etag from the shared
        /// generator.
        /// </summary>
        private IClientScanNode ResetNode(IClientScanNode oldNode)
        {
            var data = oldNode.Data;

            data = data.SetToUndefined();
            data = data.SetEtag(this.etagGenerator.GetNext());

            return oldNode.SetData(data);
        }
    }
}
