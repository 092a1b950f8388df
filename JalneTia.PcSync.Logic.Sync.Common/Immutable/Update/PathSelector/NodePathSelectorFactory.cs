using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector
{
	/// <summary>
	/// Factory implementation to create <see cref="NodePathSelector<TNode>"/>
	/// instances.
	/// </summary>
	public class NodePathSelectorFactory<TNode> : INodePathSelectorFactory<TNode>
		where TNode : class, INode<TNode>
	{
		#region INodePathSelectorFactory<TNode> Members

		/// <summary>
		/// Creates a new instance of <see cref="NodePathSelector<TNode>"/>.
		/// </summary>
		/// <param name="root">
		/// The <paramref name="root"/> to use as start for this path selector.
		/// </param>
		/// <param name="nodePath">
		/// The <paramref name="nodePath"/> determines how to walk from the
		/// given root node through the tree.
		/// </param>
		/// <returns>
		/// Returns the created instance.
		/// </returns>
		public IPathSelector<TNode> Create(TNode root, NodePath nodePath)
		{
			// Constructed with null selection allowed, so a missing path segment leads to an
			// unchanged tree.
			return new NodePathSelector<TNode>(root, nodePath);
		}

		#endregion
	}
}
