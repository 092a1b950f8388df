namespace JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts
{
    /// <summary>
    /// Record of a performed download-to-client.
    /// </summary>
    public interface IFileDownsyncListener
    {
        /// <summary>
        /// Called once per file that was placed on the client, with Added or Replaced recording
        /// which load path ran.
        /// </summary>
        void FileDownsynced(FileDownsyncInfo info);
    }
}
