/*
 * Starts and stops a directory watcher and exposes the task provider that supplies its node tasks.
 */
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts
{
    public interface IWatcherAdapter
    {
        INodeTaskProvider NodeTaskProvider { get; }

        void StartWatcher();

        void StopWatcher();
    }
}
