/*
 * Creates DefaultTreeUpdater instances for a given root, handing each one the selector and updater
 * factories given at construction.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater
{
	/// <summary>
	/// Default implementation of an <see cref="ITreeUpdater<TNode>"/> factory.
	/// </summary>
	public class DefaultTreeUpdaterFactory<TNode> : IDefaultTreeUpdaterFactory<TNode>
		where TNode : class
	{
		private readonly IDefaultPathSelectorFactory<TNode> pathSelectorFactory;
		private readonly IDefaultPathUpdaterFactory<TNode> pathUpdaterFactory;

		/// <summary>
		/// Neither factory is checked here; a null one is rejected by the DefaultTreeUpdater
		/// constructor on the first Create call.
		/// </summary>
		public DefaultTreeUpdaterFactory(
			IDefaultPathSelectorFactory<TNode> pathSelectorFactory, 
			IDefaultPathUpdaterFactory<TNode> pathUpdaterFactory)
		{
			this.pathSelectorFactory = pathSelectorFactory;
			this.pathUpdaterFactory = pathUpdaterFactory;
		}

		#region DefaultTreeUpdaterFactory Members

		public ITreeUpdater<TNode> Create(TNode root)
		{
			return new DefaultTreeUpdater<TNode>(root, pathSelectorFactory, pathUpdaterFactory);
		}

		#endregion
	}
}
