/*
 * Holds the client and server operations and passes them to a new SyncActionPathUpdater on each
 * Create call. Nothing is null-checked here, so a null operation surfaces as ArgumentNullException
 * from the updater's constructor when Create is called.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
    using System.Collections.Generic;
    using PcSync.Logic.Sync.ClientAccess.Contracts;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
    using PcSync.Logic.Sync.Core.Contracts.Node;
    using PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
    using PcSync.Logic.Sync.ServerAccess.Contracts;

    public class SyncActionPathUpdaterFactory : ISyncActionPathUpdaterFactory
    {
        private readonly IClientOperations clientOperations;
        private readonly IServerOperations serverOperations;

        public SyncActionPathUpdaterFactory(IClientOperations clientOperations, IServerOperations serverOperations)
        {
            this.clientOperations = clientOperations;
            this.serverOperations = serverOperations;
        }

        /// <summary>
        /// Every updater created shares the same two operation instances.
        /// </summary>
        public IPathUpdater<IJoinedNode> Create(IEnumerable<IJoinedNode> oldNodes)
        {
            return new SyncActionPathUpdater(oldNodes, clientOperations, serverOperations);
        }
    }
}
