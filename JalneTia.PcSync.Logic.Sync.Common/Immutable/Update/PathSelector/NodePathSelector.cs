using System;
using System.Collections.ObjectModel;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector
{
	/// <summary>
	/// Creates a sequence of nodes by taking a parent node and then
	/// continues down the tree by using a child node. This selection
	/// continues until the end or an error happens.
	/// </summary>
	public class NodePathSelector<TNode> : AbstractPathSelector<TNode>
		where TNode : class, INode<TNode>
	{
		private readonly ReadOnlyCollection<string> pathSegments;
		private int currentDepth;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="root">
		/// The <paramref name="root"/> to use as start for this path selector.
		/// </param>
		/// <param name="nodePath">
		/// The <paramref name="nodePath"/> determines how to walk from the
		/// given root node through the tree.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if given <paramref name="root"/> is null.
		/// Or if given <paramref name="nodePath"/> is null.
		/// </exception>
		public NodePathSelector(TNode root, NodePath nodePath)
			: base(root, true)
		{
			if (nodePath == null)
			{
				throw new ArgumentNullException("nodePath");
			}

			pathSegments = nodePath.Segments;
			currentDepth = 0;
		}

		/// <summary>
		/// Determines if the current walk depth is as deep as the node 
		/// path segments have been specified. If true then it is the
		/// target else not.
		/// </summary>
		/// <param name="node">
		/// The <paramref name="node"/> is ignored.
		/// </param>
		/// <returns>
		/// True if the target has been selected, otherwise false.
		/// </returns>
		protected override bool IsTargetNode(TNode node)
		{
			// The node is ignored; depth alone decides. An empty path targets the root.
			return currentDepth == pathSegments.Count;
		}

		/// <summary>
		/// Tries to select a node specified in the node path. If a node has
		/// been selected then the search depth will be increased.
		/// </summary>
		/// <param name="parent">
		/// The <paramref name="parent"/> node.
		/// </param>
		/// <returns>
		/// The next child node if found, otherwise null.
		/// </returns>
		protected override TNode SelectChildNode(TNode parent)
		{
			string key = pathSegments[currentDepth];
			// Depth moves forward before the lookup so the next IsTargetNode sees the advanced
			// depth.
			++currentDepth;

			// Null on a missing key makes Select return null, because this selector allows null
			// selection.
			return parent.TryGetChildNode(key);
		}
	}
}
