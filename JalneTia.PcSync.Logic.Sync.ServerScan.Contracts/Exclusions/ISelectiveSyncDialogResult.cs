namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions
{
    public interface ISelectiveSyncDialogResult
    {
        /// <summary>
        /// Saves the user's exclusion tree; null means every folder is synced.
        /// </summary>
        void PersistChanges(ExclusionDirNode rootNode);
    }
}
