/*
 * Completes sync-phase actions using a caller-supplied per-node distance function that may return
 * null.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate
{
    public interface ISyncActionNodesCompletion
    {
        void CompleteSyncPhaseActions(Func<IJoinedNode, uint?> getDistance);
    }
}
