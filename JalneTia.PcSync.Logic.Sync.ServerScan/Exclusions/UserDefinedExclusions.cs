/*
 * Applies the user's saved exclusions to a scanned server tree. The exclusion tree is read from
 * the metadata store, and each leaf directly under its root marks the matching top-level server
 * node as excluded. Leaves that match no server node are pruned, and the pruned tree is written
 * back to the store. The current server root and exclusion root are kept in fields so the helpers
 * can replace them as they go, so one call must finish before another starts on the same instance.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    public class UserDefinedExclusions : IUserDefinedExclusions
    {
        private readonly IMetaDataStore metaDataStore;
        private readonly SharedCode.Interfaces.IUserConfiguration userConfiguration;

        private IServerScanNode serverScanRoot;
        private ExclusionDirNode exclusionDirRoot;

        public UserDefinedExclusions(IMetaDataStore metaDataStore, SharedCode.Interfaces.IUserConfiguration userConfiguration)
        {
            if (metaDataStore == null)
            {
                throw new ArgumentNullException("metaDataStore");
            }
            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }


            this.metaDataStore = metaDataStore;
            this.userConfiguration = userConfiguration;
        }

        public IServerScanNode MarkUserDefinedExclusions(IServerScanNode rootNode)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode");
            }

            // If no exclusion tree is stored (null), the scanned tree is returned unchanged and
            // nothing is written.
            ExclusionDirNode exclusionRoot = ExclusionTreeSerializer.ReadFromMetaData(metaDataStore);

            serverScanRoot = rootNode;
            exclusionDirRoot = exclusionRoot;

            if (exclusionDirRoot == null)
            {
                return rootNode;
            }

            foreach (ExclusionDirNode exclusionDirChildNode in exclusionDirRoot.Children)
            {
                HandleExclusionDirChildNode(exclusionDirChildNode);
            }

            // This is a reference comparison: the store is rewritten only when
            // ResetUnusedExclusionDir replaced the root, which happens when at least one stale
            // leaf was pruned.
            if (exclusionDirRoot != exclusionRoot)
            {
                ExclusionTreeSerializer.WriteToMetaData(metaDataStore, exclusionDirRoot);
            }

            return serverScanRoot;
        }

        private void HandleExclusionDirChildNode(ExclusionDirNode exclusionDirChildNode)
        {
            // Non-leaf entries are skipped entirely: they neither mark a server node nor get
            // pruned.
            if (!exclusionDirChildNode.IsLeaf)
            {
                return;
            }

            string exclusionDirMappedName = exclusionDirChildNode.MappedName;
            foreach (IServerScanNode serverScanChildNode in serverScanRoot.ChildNodesValues)
            {
                // Case-insensitive match of the leaf's mapped name against the server child's key.
                // For example, a leaf "Photos" marks a child keyed "PHOTOS", and the first match
                // ends the search.
                if (exclusionDirMappedName.Equals(serverScanChildNode.Key, StringComparison.OrdinalIgnoreCase))
                {
                    // mark this serverScan node as excluded
                    IServerScanData exclusionSet = serverScanChildNode.Data.SetIsExcludedHint(true);
                    IServerScanNode excludedNode = serverScanChildNode.SetData(exclusionSet);
                    // The updated root replaces the stored one, so later leaves see the earlier
                    // marks.
                    serverScanRoot = serverScanRoot.UpdateChildNode(excludedNode);

                    return;
                }
            }

            ResetUnusedExclusionDir(exclusionDirChildNode);
        }

        private void ResetUnusedExclusionDir(ExclusionDirNode node)
        {
            // The pruned copy replaces the root. When no children remain, the root becomes null;
            // for example, a tree holding a single stale leaf ends as null.
            exclusionDirRoot = ExclusionDirNode.CloneWithoutNode(exclusionDirRoot, node);

            if (exclusionDirRoot.ChildrenCount == 0)
            {
                exclusionDirRoot = null;
            }
        }
    }
}
