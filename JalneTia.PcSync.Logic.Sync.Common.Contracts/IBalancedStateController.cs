/*
 * Write-only setters for the client and server snapshot versions last known to be balanced or not
 * balanced.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface IBalancedStateController
    {
        ulong ClientNotBalancedSnapshotVersion { set; }

        ulong ClientBalancedSnapshotVersion { set; }

        ulong ServerNotBalancedSnapshotVersion { set; }

        ulong ServerBalancedSnapshotVersion { set; }
    }
}
