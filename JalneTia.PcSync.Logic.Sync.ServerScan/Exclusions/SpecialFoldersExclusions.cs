/*
 * Takes a scanned server tree and handles the special folders directly under its root:
 * aliascontainer children whose resource id is TRASH or MOUNT, and the child keyed "Neue
 * Dateianlagen". One public path drops those children from the tree; the other keeps them but sets
 * their excluded hint. Both run the aliascontainer step first, then pass the root it returns into
 * the "Neue Dateianlagen" step. Only the root's immediate children are examined, so deeper nodes
 * with the same names are left as they are.
 */
using System;
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    public class SpecialFoldersExclusions : ISpecialFoldersExclusions
    {
        private const string KeyNeueDateianlagen = "Neue Dateianlagen";
        /// <summary>
        /// Ids are matched ordinally, so case must agree exactly; an aliascontainer with any other
        /// id stays in the tree.
        /// </summary>
        private static readonly string[] AliascontainerResourceIdsToExclude = { "TRASH", "MOUNT" };

        /// <summary>
        ///     filters private/special folders directly under the root dir
        /// </summary>
        public IServerScanNode RemoveSpecialFolders(IServerScanNode rootNode)
        {
            // Example: with children aliascontainer TRASH, aliascontainer MOUNT, a child of
            // another resource type, and "Neue Dateianlagen", the two steps leave only the child
            // of the other resource type.
            rootNode = RemoveRootAliascontainers(rootNode);
            rootNode = RemoveRootNeueDateianlagen(rootNode);

            return rootNode;
        }

        /// <summary>
        ///     sets IsExcludedHint = true for private/special folders directly under the root dir
        /// </summary>
        public IServerScanNode MarkSpecialFoldersExclusions(IServerScanNode rootNode)
        {
            rootNode = MarkExclusionsForRootAliascontainers(rootNode);
            rootNode = MarkExclusionForRootNeueDateianlagen(rootNode);

            return rootNode;
        }

        private static IServerScanNode RemoveRootAliascontainers(IServerScanNode rootNode)
        {
            // Keys are collected first and removed in one call after the loop, so the child
            // collection is not changed while it is being enumerated.
            var childNodeKeysToRemove = new List<string>();
            foreach (IServerScanNode rootChildNode in rootNode.ChildNodesValues)
            {
                // Both the resource type and the id must match; a child of another type whose id
                // is TRASH is kept.
                if (rootChildNode.Data.ResourceType.Equals("aliascontainer", StringComparison.Ordinal))
                {
                    foreach (string aliascontainerResourceIdToExclude in AliascontainerResourceIdsToExclude)
                    {
                        if (rootChildNode.Data.ResourceId.Equals(aliascontainerResourceIdToExclude,
                                                                 StringComparison.Ordinal))
                        {
                            // The ids in the list are distinct, so each child is added at most
                            // once.
                            childNodeKeysToRemove.Add(rootChildNode.Key);
                        }
                    }
                }
            }
            rootNode = rootNode.RemoveChildNodeCollection(childNodeKeysToRemove);

            return rootNode;
        }

        private static IServerScanNode MarkExclusionsForRootAliascontainers(IServerScanNode rootNode)
        {
            // Marked copies are gathered and written back in a single update after the loop,
            // rather than changing the collection while it is being enumerated.
            var excludedChildNodes = new List<IServerScanNode>();
            foreach (IServerScanNode rootChildNode in rootNode.ChildNodesValues)
            {
                if (rootChildNode.Data.ResourceType.Equals("aliascontainer", StringComparison.Ordinal))
                {
                    foreach (string aliascontainerResourceIdToExclude in AliascontainerResourceIdsToExclude)
                    {
                        if (rootChildNode.Data.ResourceId.Equals(aliascontainerResourceIdToExclude,
                                                                 StringComparison.Ordinal))
                        {
                            // The objects returned by SetIsExcludedHint and SetData carry the
                            // mark, so the mark only takes effect once this node is handed back to
                            // the root.
                            IServerScanNode childNodeWithNewData =
                                rootChildNode.SetData(rootChildNode.Data.SetIsExcludedHint(true));
                            excludedChildNodes.Add(childNodeWithNewData);
                        }
                    }
                }
            }

            rootNode = rootNode.UpdateChildNodeCollection(excludedChildNodes);

            return rootNode;
        }

        private static IServerScanNode RemoveRootNeueDateianlagen(IServerScanNode rootNode)
        {
            // Looked up by its exact key. A null result means the folder is absent, and the root
            // is returned as it was.
            IServerScanNode neueDateianlageNode = rootNode.TryGetChildNode(KeyNeueDateianlagen);
            if (neueDateianlageNode != null)
            {
                rootNode = rootNode.RemoveChildNode(neueDateianlageNode.Key);
            }

            return rootNode;
        }

        private static IServerScanNode MarkExclusionForRootNeueDateianlagen(IServerScanNode rootNode)
        {
            IServerScanNode neueDateianlageNode = rootNode.TryGetChildNode(KeyNeueDateianlagen);
            if (neueDateianlageNode != null)
            {
                IServerScanNode newDateianlageNodeMarked =
                    neueDateianlageNode.SetData(neueDateianlageNode.Data.SetIsExcludedHint(true));

                // Replaces the existing child with the marked copy. The returned root is what the
                // caller receives.
                rootNode = rootNode.UpdateChildNode(newDateianlageNodeMarked);
            }

            return rootNode;
        }
    }
}
