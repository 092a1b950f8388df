using System;
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater
{
	/// <summary>
	/// Default implementation of an <see cref="ITreeUpdater<TNode>"/>.
	/// It uses the given <see cref="IPathSelectorFactory<TNode>"/> to
	/// select a target node within the given tree by using and instance 
	/// of <see cref="IPathSelector<TNode>"/>.
	/// The update of the current tree is then issued by the resulting 
	/// collection of old nodes from the selector. This collection of old
	/// nodes will given to an instance created by the given 
	/// <see cref="IPathUpdaterFactory<TNode>"/>. 
	/// </summary>
	public class DefaultTreeUpdater<TNode> : AbstractTreeUpdater<TNode>
		where TNode : class
	{
		/// <summary>
		/// Both factories are checked for null here, not in DefaultTreeUpdaterFactory, so a null
		/// factory only fails when Create builds an updater.
		/// </summary>
		private readonly IDefaultPathSelectorFactory<TNode> pathSelectorFactory;
		private readonly IDefaultPathUpdaterFactory<TNode> pathUpdaterFactory;

		public DefaultTreeUpdater(
			TNode root, 
			IDefaultPathSelectorFactory<TNode> pathSelectorFactory,
			IDefaultPathUpdaterFactory<TNode> pathUpdaterFactory)
			: base(root)
		{
			if (pathSelectorFactory == null)
			{
				throw new ArgumentNullException("pathSelectorFactory");
			}
			if (pathUpdaterFactory == null)
			{
				throw new ArgumentNullException("pathUpdaterFactory");
			}

			this.pathSelectorFactory = pathSelectorFactory;
			this.pathUpdaterFactory = pathUpdaterFactory;
		}

		/// <summary>
		/// A new selector is created for each update, since a selector keeps its walk state.
		/// </summary>
		protected override IPathSelector<TNode> CreateSelector(TNode root)
		{
			return pathSelectorFactory.Create(root);
		}

		/// <summary>
		/// oldNodes runs root first, target last, as returned by the selector.
		/// </summary>
		protected override IPathUpdater<TNode> CreateUpdater(IEnumerable<TNode> oldNodes)
		{
			return pathUpdaterFactory.Create(oldNodes);
		}
	}
}
