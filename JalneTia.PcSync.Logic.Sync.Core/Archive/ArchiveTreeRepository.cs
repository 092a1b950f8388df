/*
 * Stores the root of a joined node tree in a metadata store under one name, and uses the injected
 * serializer to convert between the tree and its serial form. SaveTree converts the tree and
 * stores it. LoadTree reads the stored form and converts it back. If that conversion yields null,
 * LoadTree returns a new root with an empty name in state ScanUnverified. Exceptions from the
 * store or the serializer are not caught and reach the caller.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Archive
{
    public class ArchiveTreeRepository : IArchiveTreeRepository
    {
        private readonly IArchiveNodeSerializer archiveNodeSerializer;
        private readonly IMetaDataStore metaDataStore;
        /// <summary>
        /// The same key is used for both Load and Save, so LoadTree reads what the last SaveTree
        /// with this name wrote.
        /// </summary>
        private readonly string metaDataName;

        public ArchiveTreeRepository(IArchiveNodeSerializer archiveNodeSerializer, IMetaDataStore metaDataStore, string metaDataName)
        {
            if (archiveNodeSerializer == null)
            {
                throw new ArgumentNullException("archiveNodeSerializer");
            }

            if (metaDataStore == null)
            {
                throw new ArgumentNullException("metaDataStore");
            }

            if (string.IsNullOrEmpty(metaDataName))
            {
                throw new ArgumentException("metaDataName must not be null or empty");
            }

            this.archiveNodeSerializer = archiveNodeSerializer;
            this.metaDataStore = metaDataStore;
            this.metaDataName = metaDataName;
        }

        public IJoinedNode LoadTree()
        {
            var loadedTree = LoadTreeFromMetaDataStore();
            // Only a null result leads to the default tree; a thrown exception skips this
            // fallback.
            if (loadedTree != null)
            {
                Logger.Debug("succeeded to load tree from archive");
                return loadedTree;
            }

            Logger.Debug("failed to load tree from archive; initializing default tree");
            return GetDefaultTree();
        }

        public void SaveTree(IJoinedNode rootNode)
        {
            Logger.Debug("+++");

            // convert a JoinedNode to its serial form
            var serial = archiveNodeSerializer.NormalToSerial(rootNode);

            // save the serial form in the metadatastore
            metaDataStore.Save(metaDataName, serial);

            Logger.Debug("---");
        }

        private static IJoinedNode GetDefaultTree()
        {
            // A new root is built on every call, so callers never share a default instance.
            return new JoinedNode(new JoinedData().SetName(string.Empty).SetWorkflowState(WorkflowState.ScanUnverified));
        }

        private IJoinedNode LoadTreeFromMetaDataStore()
        {
            Logger.Debug("+++");

            // loads the serial form out of the MetaDataStore
            var loadedSerial = metaDataStore.Load<ArchiveNodeSerial>(metaDataName);

            // convert the serial form to the JoinedNode
            var rootNode = archiveNodeSerializer.SerialToNormal(loadedSerial);

            Logger.Debug("---");
            return rootNode;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
