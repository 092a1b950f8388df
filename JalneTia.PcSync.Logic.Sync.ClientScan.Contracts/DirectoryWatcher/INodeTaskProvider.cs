/*
 * Hands out node tasks one at a time and raises events when a task is added or the provider fails.
 */
using System;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.DirectoryWatcher
{
    public interface INodeTaskProvider
    {
        event EventHandler<EventArgs> ProviderFailedEvent;

        event EventHandler<EventArgs> TaskAddedEvent;

        int TaskCount { get; }

        NodeTask GetNextTask();
    }
}
