/*
 * Persists the server-scan tree in a metadata store under one fixed name. Saving converts the node
 * tree to its serial form and stores it. Loading reads the serial form back and converts it into
 * nodes.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository
{
    public class MetaDataStoreTreeRepository : IServerScanTreeRepository
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerScanNodeSerializer nodeSerializer;
        private readonly IMetaDataStore metaDataStore;
        /// <summary>
        /// Checked to be non-empty in the constructor and used as the key for both load and save.
        /// </summary>
        private readonly string metaDataName;

        public MetaDataStoreTreeRepository(IServerScanNodeSerializer nodeSerializer, IMetaDataStore metaDataStore, string metaDataName)
        {
            if (nodeSerializer == null)
            {
                throw new ArgumentNullException("nodeSerializer");
            }

            if (metaDataStore == null)
            {
                throw new ArgumentNullException("metaDataStore");
            }

            if (string.IsNullOrEmpty(metaDataName))
            {
                throw new ArgumentException("metaDataName must not be null or empty");
            }

            this.nodeSerializer = nodeSerializer;
            this.metaDataStore = metaDataStore;
            this.metaDataName = metaDataName;
        }

        /// <summary>
        /// This is an explicit interface implementation, so LoadTree is reachable only through
        /// IServerScanTreeRepository, while SaveTree is also public on the class.
        /// </summary>
        IServerScanNode IServerScanTreeRepository.LoadTree()
        {
            Logger.Debug("+++");

            ServerScanNodeSerial serverScanNodeSerial = this.metaDataStore.Load<ServerScanNodeSerial>(this.metaDataName);
            // When the store yields null, the serializer returns a null root.
            IServerScanNode rootNode = this.nodeSerializer.SerialToNormal(serverScanNodeSerial);

            Logger.Debug("---");

            return rootNode;
        }

        public void SaveTree(IServerScanNode rootNode)
        {
            Logger.Debug("+++");

            // A null root serializes to null, and that null is passed to the store as-is.
            ServerScanNodeSerial serverScanNodeSerial = this.nodeSerializer.NormalToSerial(rootNode);
            this.metaDataStore.Save(this.metaDataName, serverScanNodeSerial);

            Logger.Debug("---");
        }
    }
}
