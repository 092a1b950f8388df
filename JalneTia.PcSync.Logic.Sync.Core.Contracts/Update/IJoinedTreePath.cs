/*
 * Path from the root to a target joined node. ParentTreePath steps one level up, and the getters
 * return the target, its client and server scan data, and the matching client and server NodePath
 * values.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update
{
    public interface IJoinedTreePath
    {
        IJoinedTreePath ParentTreePath();
        IJoinedNode GetTarget();
        IClientScanData GetClientScanNodeData();
        IServerScanData GetServerScanNodeData();
        NodePath GetClientNodePath();
        NodePath GetServerNodePath();
    }
}
