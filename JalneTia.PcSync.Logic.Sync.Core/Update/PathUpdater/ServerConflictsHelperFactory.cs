/*
 * Builds a new ServerConflictsHelper for each conflict, reusing the IServerOperations held since
 * construction. Argument checks happen in the helper's constructor, so Create throws for a null
 * context, a non-container directory or an empty name.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
	using JalneTia.PcSync.Logic.Sync.Common.Contracts;
	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
	using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
	using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

	/// <summary>Class ServerConflictsHelperFactory.
	/// </summary>
	public class ServerConflictsHelperFactory : IServerConflictsHelperFactory
	{
		private readonly IServerOperations serverOperations;

		public ServerConflictsHelperFactory(IServerOperations serverOperations)
		{
			this.serverOperations = serverOperations;
		}

		/// <inheritdoc/>
		public IServerConflictsHelper Create(IContext dirContext, IServerScanNode dirNode, string childName)
		{
			return new ServerConflictsHelper(dirContext, dirNode, childName, this.serverOperations);
		}
	}
}
