/*
 * Persists the exclusion tree chosen in a selective-sync dialog. The constructor keeps a user data
 * directory path, and PersistChanges serializes the given root exclusion node into a JSON metadata
 * store opened on that directory.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    public class SelectiveSyncDialogResult : ISelectiveSyncDialogResult
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string userDataWinDirPath;

        public SelectiveSyncDialogResult(string userDataWinDirPath)
        {
            Logger.Debug("+++");

            // Rejects null and empty paths up front, so PersistChanges never builds a store
            // without a directory.
            if (string.IsNullOrEmpty(userDataWinDirPath))
            {
                throw new ArgumentException("param must not be null or empty", "userDataWinDirPath");
            }

            this.userDataWinDirPath = userDataWinDirPath;

            Logger.Debug("--- ok");
        }

        public void PersistChanges(ExclusionDirNode rootNode)
        {
            Logger.Debug("+++");

            // A new store is created from the saved path on each call; no store instance is kept
            // between calls.
            var metaDataStorage = new MetaDataStoreJson(userDataWinDirPath);
            ExclusionTreeSerializer.WriteToMetaData(metaDataStorage, rootNode);

            Logger.Debug("--- ok");
        }
    }
}
