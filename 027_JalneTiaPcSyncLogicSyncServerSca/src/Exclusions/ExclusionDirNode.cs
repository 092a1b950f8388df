using System.Collections.Generic;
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
        /// Returns a new tree without node and leaves root untouched. Subtrees that do not hold
        /// node are shared rather than copied, so a node of the original tree is still found in a
        /// tree that an earlier call returned. A folder left with no excluded child is dropped as
        /// well. Returns root itself when node is not in it.
        /// </summary>
        public static ExclusionDirNode CloneWithoutNode(ExclusionDirNode root, ExclusionDirNode node)
        {
            var clone = new ExclusionDirNode(root.MappedName);
            bool isFound = false;

            foreach (ExclusionDirNode child in root.children)
            {
                if (!isFound && child == node)
                {
                    isFound = true;
                    continue;
                }

                ExclusionDirNode newChild = (isFound || child.IsLeaf) ? child : CloneWithoutNode(child, node);
                if (newChild != child)
                {
                    isFound = true;
                    if (newChild.IsLeaf)
                    {
                        continue;
                    }
                }

                clone.children.Add(newChild);
            }

            return isFound ? clone : root;
        }
    }
}
