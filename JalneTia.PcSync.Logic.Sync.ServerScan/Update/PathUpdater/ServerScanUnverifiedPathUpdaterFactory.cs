/*
 * Builds a new path updater on each call, each one sharing the same server inspector. The updater
 * keeps a flag that is never reset, so a fresh one per path stops that flag from carrying over
 * into later updates.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using System.Collections.Generic;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathUpdater
{
    public class ServerScanUnverifiedPathUpdaterFactory : IDefaultPathUpdaterFactory<IServerScanNode>
    {
        #region Fields

        private readonly IServerInspector serverInspector;

        #endregion Fields

        #region Constructors

        public ServerScanUnverifiedPathUpdaterFactory(IServerInspector serverInspector)
        {
            this.serverInspector = serverInspector;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The old nodes are the selected path in order, root first, as GetTargetPath in the
        /// updater expects.
        /// </summary>
        public IPathUpdater<IServerScanNode> Create(IEnumerable<IServerScanNode> oldNodes)
        {
            return new ServerScanUnverifiedPathUpdater(oldNodes, serverInspector);
        }

        #endregion Public Methods
    }
}
