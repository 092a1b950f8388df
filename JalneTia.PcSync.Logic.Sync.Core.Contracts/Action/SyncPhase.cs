/*
 * Groups sync actions by phase; ISyncAction reports its phase through its SyncPhase property.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    public enum SyncPhase
    {
        None,
        ArchiveRework, // for archive updating
        DirectoryPrepare,
        Other
    }
}
