using System;
using System.Collections.Generic;

using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update
{
    /// <summary>
    /// Updates <see cref="IJoinedNode"/> instances with a sync result during 'file reuse completion'.
    /// </summary>
    public class SyncResultPathUpdater : AbstractPathUpdater<IJoinedNode>
    {
        private readonly SyncActionResult syncActionResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncResultPathUpdater"/> class.
        /// </summary>
        /// <param name="oldNodes">The nodes along the path to update.</param>
        /// <param name="syncActionResult">See <see cref="SyncActionResult"/>.</param>
        public SyncResultPathUpdater(IEnumerable<IJoinedNode> oldNodes, SyncActionResult syncActionResult)
            : base(oldNodes)
        {
            if (syncActionResult == null)
            {
                throw new ArgumentNullException("syncActionResult");
            }

            this.syncActionResult = syncActionResult;
        }

        /// <inheritdoc />
        protected override IJoinedNode UpdateTargetNode(IJoinedNode oldTarget)
        {
            var newData = oldTarget.Data;
            // The target node takes the archive data and workflow state from the result; its other
            // data stays as it was.
            newData = newData.SetArchiveData(this.syncActionResult.ArchiveData);
            newData = newData.SetWorkflowState(this.syncActionResult.WorkflowState);

            return oldTarget.SetData(newData);
        }

        /// <inheritdoc />
        protected override IJoinedNode PostProcessParentNode(IJoinedNode updatedParentNode, IJoinedNode updatedChildNode)
        {
            // Parents along the path are returned unchanged, so no digest or parent data is
            // recomputed here.
            return updatedParentNode;
        }
    }
}
