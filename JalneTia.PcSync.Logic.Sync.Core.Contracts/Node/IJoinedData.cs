/*
 * Holds one node's joined data on top of IData: its name, archive data, client and server scan
 * nodes, and workflow state.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Node
{
    public interface IJoinedData : IData
    {
        string Name { get; }
        IArchiveData ArchiveData { get; }
        IClientScanNode ClientScanNode { get; }
        IServerScanNode ServerScanNode { get; }
        WorkflowState WorkflowState { get; }
        // modifier...
        IJoinedData SetName(string value);
        IJoinedData SetArchiveData(IArchiveData value);
        IJoinedData SetClientScanNode(IClientScanNode value);
        IJoinedData SetServerScanNode(IServerScanNode value);
        IJoinedData SetWorkflowState(WorkflowState value);
    }
}
