using System.Collections.Generic;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Archive
{
    /// <summary>
    /// Converts an archive node serial object into a joined node and vice versa.
    /// </summary>
    public class ArchiveNodeSerializer : IArchiveNodeSerializer
    {
        /// <summary>
        /// Converts an archive node serial object into a joined node.
        /// </summary>
        /// <param name="nodeSerial">The archive node serial object. Could be null.</param>
        /// <returns>The joined node. Null if parameter was null.</returns>
        public IJoinedNode SerialToNormal(ArchiveNodeSerial nodeSerial)
        {
            if (nodeSerial == null)
            {
                return null;
            }

            string mappedName = nodeSerial.MappedName;
            // The saved form has no directory flag; a non-null child list, even an empty one,
            // marks a directory. A file must therefore be saved with null children.
            bool isDir = nodeSerial.ChildNodes != null;
            IArchiveData archiveData = new ArchiveData();
            // Each setter returns a new archive instance, so its result must be reassigned or the
            // value would be lost.
            archiveData = archiveData.SetIsDir(isDir);
            archiveData = archiveData.SetContentEtag(nodeSerial.ContentEtag);
            archiveData = archiveData.SetCdash64(nodeSerial.Cdash64);
            archiveData = archiveData.SetSize(nodeSerial.Size);

            IJoinedNode joinedNode = new JoinedNode(new JoinedData().SetName(mappedName).SetArchiveData(archiveData));
            if (isDir)
            {
                foreach (var childNodeSerial in nodeSerial.ChildNodes)
                {
                    // AddChildNode returns a new node, so the reassignment keeps the child. Null
                    // serial children give null here.
                    joinedNode = joinedNode.AddChildNode(SerialToNormal(childNodeSerial));
                }
            }

            return joinedNode;
        }

        /// <summary>
        /// Converts a joined node into an archive node serial object.
        /// </summary>
        /// <param name="node">The joined node object. Could be null.</param>
        /// <returns>The archive node serial object, null if parameter is null.</returns>
        public ArchiveNodeSerial NormalToSerial(IJoinedNode node)
        {
            if (node == null)
            {
                return null;
            }

            // A node with no archive data is never written, so an entry that never synced does not
            // enter the snapshot.
            if (node.Data.ArchiveData == null)
            {
                return null;
            }

            var nodeSerial = new ArchiveNodeSerial();
            nodeSerial.MappedName = node.Key;
            nodeSerial.ContentEtag = node.Data.ArchiveData.ContentEtag;
            nodeSerial.Cdash64 = node.Data.ArchiveData.Cdash64;
            nodeSerial.Size = node.Data.ArchiveData.Size;
            if (node.Data.ArchiveData.IsDir)
            {
                // Directories always get a list, even when every child is skipped, so reloading
                // still marks them as directories.
                nodeSerial.ChildNodes = new List<ArchiveNodeSerial>();
                foreach (var childNode in node.ChildNodesValues)
                {
                    ArchiveNodeSerial childNodeSerial = NormalToSerial(childNode);
                    // Children without archive data are left out instead of being stored as null
                    // entries.
                    if (childNodeSerial != null)
                    {
                        nodeSerial.ChildNodes.Add(childNodeSerial);
                    }
                }
            }

            return nodeSerial;
        }
    }
}
