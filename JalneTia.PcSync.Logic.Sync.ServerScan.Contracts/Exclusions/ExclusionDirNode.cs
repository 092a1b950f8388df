using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    /// <summary>
    /// One folder of the tree of folders that are not synced. The root has the name "". A leaf is
    /// a folder left out as a whole; a node with children is a folder left out in part.
    /// </summary>
    [DataContract]
    public class ExclusionDirNode
    {
        [DataMember(Name = "zz")]
        private List<ExclusionDirNode> children;

        public ExclusionDirNode(string mappedName)
        {
            MappedName = mappedName;
            children = new List<ExclusionDirNode>();
        }

        [DataMember(Name = "mn")]
        public string MappedName { get; private set; }

        public IEnumerable<ExclusionDirNode> Children
        {
            get { return children; }
        }

        public int ChildrenCount
        {
            get { return children.Count; }
        }

        public bool IsLeaf
        {
            get { return children.Count == 0; }
        }

        public void AddChild(ExclusionDirNode child)
        {
            children.Add(child);
        }

        /// <summary>
        /// Returns a new root without the child node, sharing the other children, and leaves root
        /// untouched. Returns root itself when node is not one of its children.
        /// </summary>
        public static ExclusionDirNode CloneWithoutNode(ExclusionDirNode root, ExclusionDirNode node)
        {
            if (!root.children.Contains(node))
            {
                return root;
            }

            var clone = new ExclusionDirNode(root.MappedName);
            clone.children.AddRange(root.children.Where(child => child != node));
            return clone;
        }
    }
}
