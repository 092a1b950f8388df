/*
 * Assembles a joined tree through mutable setters. Each property setter replaces the held
 * JoinedData with the result of the matching Set method, and children are registered as further
 * builders. Build then turns the whole builder tree into immutable JoinedNode instances.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Node
{
    using System.Collections.Generic;
    using PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using PcSync.Logic.Sync.Core.Contracts.Archive;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.ServerScan.Contracts.Node;

    public class JoinedNodeBuilder
    {
        private readonly IList<JoinedNodeBuilder> childBuilderList;
        private IJoinedData data;

        public JoinedNodeBuilder()
        {
            childBuilderList = new List<JoinedNodeBuilder>();
            data = new JoinedData();
        }

        public string Key { get { return data.Key; } }
        public bool IsContainer { get { return data.IsContainer; } }
        /// <summary>
        /// Assigning null to Name throws ArgumentNullException from SetName.
        /// </summary>
        public string Name { get { return data.Name; } set { data = data.SetName(value); } }
        public IArchiveData ArchiveData { get { return data.ArchiveData; } set { data = data.SetArchiveData(value); } }
        public IClientScanNode ClientScanNode { get { return data.ClientScanNode; } set { data = data.SetClientScanNode(value); } }
        public IServerScanNode ServerScanNode { get { return data.ServerScanNode; } set { data = data.SetServerScanNode(value); } }
        public WorkflowState WorkflowState { get { return data.WorkflowState; } set { data = data.SetWorkflowState(value); } }

        public void AddChild(JoinedNodeBuilder childBuilder)
        {
            childBuilderList.Add(childBuilder);
        }

        /// <summary>
        /// Children are built recursively in the order they were added. AddChildNode returns a
        /// node, so result is reassigned at each step. Changes made to a builder after Build do not
        /// reach a node already built, because each node receives the immutable data held at that
        /// moment.
        /// </summary>
        public IJoinedNode Build()
        {
            IJoinedNode result = new JoinedNode(data);
            foreach (var childBuilder in childBuilderList)
            {
                var childNode = childBuilder.Build();
                result = result.AddChildNode(childNode);
            }
            return result;
        }
    }
}
