/*
 * Builds one JoinedNodeUnverifiedPathUpdater per list of old path nodes, all sharing the conflicts
 * helper factory given at construction. A null factory is not checked here; Create then throws
 * ArgumentNullException from the updater's constructor.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
	using System.Collections.Generic;

	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;

	/// <summary>Class JoinedNodeUnverifiedPathUpdaterFactory.
	/// </summary>
	public class JoinedNodeUnverifiedPathUpdaterFactory : IJoinedNodeUnverifiedPathUpdaterFactory
	{
		private readonly IServerConflictsHelperFactory serverConflictsHelperFactory;

		public JoinedNodeUnverifiedPathUpdaterFactory(IServerConflictsHelperFactory serverConflictsHelperFactory)
		{
			this.serverConflictsHelperFactory = serverConflictsHelperFactory;
		}

		/// <inheritdoc/>
		public Common.Contracts.Immutable.Update.IPathUpdater<IJoinedNode> Create(IEnumerable<IJoinedNode> oldNodes)
		{
			return new JoinedNodeUnverifiedPathUpdater(oldNodes, this.serverConflictsHelperFactory);
		}
	}
}
