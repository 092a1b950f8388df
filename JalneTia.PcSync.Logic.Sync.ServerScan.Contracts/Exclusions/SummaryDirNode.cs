using System.Collections.Generic;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    /// <summary>
    /// One folder offered in the selective-sync dialog. It starts checked, meaning synced; the
    /// root has no parent.
    /// </summary>
    public class SummaryDirNode
    {
        private readonly List<SummaryDirNode> children;

        /// <summary>
        /// The dialog shows no sizes, so bytes is not kept.
        /// </summary>
        public SummaryDirNode(string mappedName, long bytes)
        {
            MappedName = mappedName;
            IsChecked = true;
            children = new List<SummaryDirNode>();
        }

        public string MappedName { get; private set; }

        public string DisplayName
        {
            get { return MappedName; }
        }

        public SummaryDirNode Parent { get; private set; }

        /// <summary>
        /// Null when only some of the folders below are checked.
        /// </summary>
        public bool? IsChecked { get; set; }

        public IEnumerable<SummaryDirNode> Children
        {
            get { return children; }
        }

        public void AddChild(SummaryDirNode child)
        {
            child.Parent = this;
            children.Add(child);
        }
    }
}
