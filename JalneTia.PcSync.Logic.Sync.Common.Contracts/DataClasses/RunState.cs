/*
 * Lifecycle phases of a run, in order from starting to stopped.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    public enum RunState
    {
        Starting,

        Started,

        Stopping,

        Stopped
    }
}
