using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    /// <summary>
    /// Keeps the user's exclusion tree in the metadata store, under a fixed name.
    /// </summary>
    public static class ExclusionTreeSerializer
    {
        private const string ExclusionTreeName = "restfs_exclusiontree";

        /// <summary>
        /// Null when nothing is excluded.
        /// </summary>
        public static ExclusionDirNode ReadFromMetaData(IMetaDataStore metaDataStore)
        {
            return metaDataStore.Load<ExclusionDirNode>(ExclusionTreeName);
        }

        /// <summary>
        /// A null tree is stored as null, which reads back as nothing excluded.
        /// </summary>
        public static void WriteToMetaData(IMetaDataStore metaDataStore, ExclusionDirNode rootNode)
        {
            metaDataStore.Save(ExclusionTreeName, rootNode);
        }
    }
}
