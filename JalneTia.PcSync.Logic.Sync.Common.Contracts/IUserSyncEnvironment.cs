namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    /// <summary>
    /// The clearOldSyncDirContents flag decides whether old sync dir contents are cleared during
    /// setup.
    /// </summary>
    public interface IUserSyncEnvironment
    {
        bool SyncDirExistsAndMayHaveContents();

        /// <summary>
        ///   Sets up the sync env for the current user.
        /// </summary>
        /// <returns>
        ///   True, if the current user has a sync dir and it exists.
        /// </returns>
        bool SetupForNewOrChangedUser(bool clearOldSyncDirContents);
    }
}
