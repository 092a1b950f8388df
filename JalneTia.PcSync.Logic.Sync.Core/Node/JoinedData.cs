/*
 * Holds one joined tree node's name, archive data, client and server scan nodes and workflow state
 * as an immutable value. Each Set method compares the new value with the current one. When they
 * match it returns the same instance; otherwise it returns a shallow copy with just that property
 * replaced, so anyone already holding the instance never sees a change. Key mirrors Name, and
 * IsContainer is always true.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Node
{
    using System;
    using PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using PcSync.Logic.Sync.Core.Contracts.Archive;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.ServerScan.Contracts.Node;

    public class JoinedData : IJoinedData
    {
        /// <summary>
        /// A fresh instance has an empty name and no archive or scan nodes. It starts in
        /// ScanUnverified, which JoinedDigest reports as distance 0 to an unverified node.
        /// </summary>
        public JoinedData()
        {
            Name = string.Empty;
            ArchiveData = null;
            ClientScanNode = null;
            ServerScanNode = null;
            WorkflowState = WorkflowState.ScanUnverified;
        }

        public string Key { get { return Name; } }
        public bool IsContainer { get { return true; } }
        public string Name { get; private set; }
        public IArchiveData ArchiveData { get; private set; }
        public IClientScanNode ClientScanNode { get; private set; }
        public IServerScanNode ServerScanNode { get; private set; }
        public WorkflowState WorkflowState { get; private set; }

        public IJoinedData SetName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Name is never null, because it starts empty and null is rejected above, so Equals
            // needs no null check. string.Equals(string) compares ordinally and case-sensitively.
            if (Name.Equals(value))
            {
                return this;
            }

            var result = Clone();
            result.Name = value;
            return result;
        }

        public IJoinedData SetArchiveData(IArchiveData value)
        {
            // Two nulls count as equal and give back this instance. One null and one non-null
            // value always produce a copy, and two non-null values are compared with the value's
            // own Equals.
            if ((ArchiveData == null) && (value == null))
            {
                return this;
            }
            if ((ArchiveData != null) && (value != null) && ArchiveData.Equals(value))
            {
                return this;
            }

            var result = Clone();
            result.ArchiveData = value;
            return result;
        }

        public IJoinedData SetClientScanNode(IClientScanNode value)
        {
            if ((ClientScanNode == null) && (value == null))
            {
                return this;
            }
            if ((ClientScanNode != null) && (value != null) && ClientScanNode.Equals(value))
            {
                return this;
            }

            var result = Clone();
            result.ClientScanNode = value;
            return result;
        }

        public IJoinedData SetServerScanNode(IServerScanNode value)
        {
            if ((ServerScanNode == null) && (value == null))
            {
                return this;
            }
            if ((ServerScanNode != null) && (value != null) && ServerScanNode.Equals(value))
            {
                return this;
            }

            var result = Clone();
            result.ServerScanNode = value;
            return result;
        }

        public IJoinedData SetWorkflowState(WorkflowState value)
        {
            if (WorkflowState == value)
            {
                return this;
            }

            var result = Clone();
            result.WorkflowState = value;
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies references, so the copy shares the same archive data and scan
        /// node objects as the original.
        /// </summary>
        private JoinedData Clone()
        {
            return (JoinedData) MemberwiseClone();
        }
    }
}
