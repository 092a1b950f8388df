namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;

    using NLog;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Implements IUserSyncEnvironment.
    /// </summary>
    public class UserSyncEnvironment : IUserSyncEnvironment
    {
        /// <summary>
        /// Gets the json file name of the remote (server side) file system tree.
        /// </summary>
        public const string FileSystemTreeServerSideJsonFileName = "2w_00_fstree1";

        /// <summary>
        /// Gets the json file name of the client side archive.
        /// </summary>
        public const string ArchiveJsonFileName = "2w_00_archive";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string syncWinDirPath;
        private readonly string userDataWinDirPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSyncEnvironment"/> class.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// empty userName
        /// empty or null syncRootPath
        /// empty or null userDataDirPath
        /// </exception>
        /// <param name="userName">
        /// The user name.
        /// </param>
        /// <param name="syncWinDirPath">
        /// The sync win dir path.
        /// </param>
        /// <param name="userDataWinDirPath">
        /// The user data win dir path.
        /// </param>
        public UserSyncEnvironment(string userName, string syncWinDirPath, string userDataWinDirPath)
        {
            Logger.Debug("+++");

            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("argument 'userName' must not be null or empty");
            }

            if (string.IsNullOrEmpty(syncWinDirPath))
            {
                throw new ArgumentException("argument 'syncWinDirPath' must not be null or empty");
            }

            if (string.IsNullOrEmpty(userDataWinDirPath))
            {
                throw new ArgumentException("argument 'userDataWinDirPath' must not be null or empty");
            }

            this.syncWinDirPath = syncWinDirPath;
            this.userDataWinDirPath = userDataWinDirPath;

            // The user name is only checked and logged here; it is not stored.
            Logger.Debug("user name: " + userName);
            Logger.Debug("sync dir: " + this.syncWinDirPath);
            Logger.Debug("user data dir: " + this.userDataWinDirPath);
            Logger.Debug("--- ok");
        }

        /// <summary>
        /// Determines whether the sync directory exists and may contain contents.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the sync directory exists and may contain contents; otherwise, <c>false</c>.
        /// </returns>
        public bool SyncDirExistsAndMayHaveContents()
        {
            return WindowsHelper.DirExistsAndMayHaveContents(this.syncWinDirPath);
        }

        /// <summary>
        /// Removes existing data and file system trees and setup, the new environment.
        /// </summary>
        /// <param name="clearOldSyncDirContents">
        /// Indicates whether the Sync directory should be emptied
        /// </param>
        /// <returns>
        /// <c>true</c> in case of success; otherwise, <c>false</c>.
        /// </returns>
        public bool SetupForNewOrChangedUser(bool clearOldSyncDirContents)
        {
            Logger.Debug("+++");

            // User data is always cleared, and the sync folder only when asked. The sync folder is
            // not touched if preparing user data fails.
            if (!WindowsHelper.PrepareDir(this.userDataWinDirPath, true))
            {
                Logger.Debug("--- failed (could not prepare user data)");
                return false;
            }

            if (!WindowsHelper.PrepareDir(this.syncWinDirPath, clearOldSyncDirContents))
            {
                Logger.Debug("--- failed (could not prepare sync dir)");
                return false;
            }

            Logger.Debug("--- ok");
            return true;
        }
    }
}
