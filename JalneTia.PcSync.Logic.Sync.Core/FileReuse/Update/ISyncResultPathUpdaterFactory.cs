/*
 * Declares a factory that takes a sequence of existing IJoinedNode items and a SyncActionResult
 * and produces an IPathUpdater over IJoinedNode. The interface itself prescribes nothing for empty
 * or null inputs.
 */
using System.Collections.Generic;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;

using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update
{
    /// <summary>
    /// Creates path updaters for sync action results
    /// </summary>
    public interface ISyncResultPathUpdaterFactory
    {
        IPathUpdater<IJoinedNode> Create(
            IEnumerable<IJoinedNode> oldNodes,
            SyncActionResult syncActionResult);
    }
}
