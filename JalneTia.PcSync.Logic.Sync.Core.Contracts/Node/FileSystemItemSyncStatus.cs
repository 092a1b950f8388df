namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Node
{
    /// <summary>
    /// The naming is based on the folder status icons. It's also meant for user displaying. Item = node.<para/>
    /// In merged folders the status of the more important item (see order) has to be used.
    /// </summary>
    public enum FileSystemItemSyncStatus
    {
        /// <summary>
        /// When merging folders, the more important status wins as set out in the order of these
        /// members.
        /// </summary>
        Undefined,
        Insync, // green
        Syncing, // blue
        Error, // red                         -> default requires user action
        Info, // gray bullhorn                -> default requires no user action
    }
}
