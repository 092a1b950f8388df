/*
 * Builds a new `SyncResultPathUpdater` for the given nodes and sync result on every call, keeping
 * no state between calls.
 */
using System.Collections.Generic;

using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update
{
    /// <summary>
    /// Implements <see cref="ISyncResultPathUpdaterFactory"/>.
    /// </summary>
    public class SyncResultPathUpdaterFactory : ISyncResultPathUpdaterFactory
    {
        /// <inheritdoc />
        public IPathUpdater<IJoinedNode> Create(IEnumerable<IJoinedNode> oldNodes, SyncActionResult syncActionResult)
        {
            // The updater's constructor throws `ArgumentNullException` for a null sync result.
            return new SyncResultPathUpdater(oldNodes, syncActionResult);
        }
    }
}
