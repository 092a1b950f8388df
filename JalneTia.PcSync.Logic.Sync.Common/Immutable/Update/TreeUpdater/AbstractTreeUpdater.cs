using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater
{
	/// <summary>
	/// Abstract base implementation of <see cref="ITreeUpdater<TNode>"/>.
	/// It uses a <see cref="IPathSelector<TNode>"/> to get the old nodes
	/// by using <see cref="IPathSelector<TNode>.Select()"/> and gives this 
	/// collection to the updater or simply returns the root node if there 
	/// are no nodes. Derived class <see cref="AbstractTreeUpdater<TNode>"/>
	/// must implement the creation methods for the selector and the updater.
	/// </summary>
	public abstract class AbstractTreeUpdater<TNode> : ITreeUpdater<TNode>
		where TNode : class
	{
		private readonly TNode root;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="root">
		/// The <paramref name="root"/> to use for this tree updater.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if given <paramref name="root"/> is null.
		/// </exception>
		protected AbstractTreeUpdater(TNode root)
		{
			if (root == null)
			{
				throw new ArgumentNullException("root");
			}

			this.root = root;
		}

		/// <summary>
		/// Creates the <see cref="IPathSelector<TNode>"/>.
		/// </summary>
		/// <param name="root">
		/// The <paramref name="root"/> used to create the selector.
		/// </param>
		/// <returns>
		/// The newly created <see cref="IPathSelector<TNode>"/>.
		/// </returns>
		protected abstract IPathSelector<TNode> CreateSelector(TNode root);

		/// <summary>
		/// Creates the <see cref="IPathUpdater<TNode>"/>.
		/// </summary>
		/// <param name="oldNodes">
		/// The <paramref name="oldNodes"/> used to create the updater.
		/// </param>
		/// <returns>
		/// The newly created <see cref="IPathUpdater<TNode>"/>.
		/// </returns>
		protected abstract IPathUpdater<TNode> CreateUpdater(System.Collections.Generic.IEnumerable<TNode> oldNodes);

		#region ITreeUpdater<TNode> Members

		/// <summary>
		/// Updates the tree.
		/// </summary>
		/// <returns>
		/// The new tree.
		/// </returns>
		public TNode Update()
		{
			// A null selection means nothing to update, so the unchanged root instance is
			// returned.
			System.Collections.Generic.IEnumerable<TNode> oldNodes = CreateSelector(root).Select();
			if (oldNodes == null)
			{
				return root;
			}
			// The updater walks the selected path back up and returns the new root.
			return CreateUpdater(oldNodes).Update();
		}

		#endregion
	}
}
