/*
 * Shared worker state built around the joined tree's RootNode. It loads and saves archive info,
 * sends progress and status notifications, and answers queries about unverified nodes, matching
 * nodes and rescan needs.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncWorkerData
    {
        IJoinedNode RootNode { get; set; }
        void InitFromArchiveInfo();
        void SaveArchiveInfo();
        void NotifyProgress();
        void NotifyStatus();
        bool HasUnverifiedNodes();
        bool HasMatchingNodes(Func<IJoinedNode,uint?> getDistance);
        bool NeedsRescan();
        bool NeedsImmediateRescan();
    }
}
