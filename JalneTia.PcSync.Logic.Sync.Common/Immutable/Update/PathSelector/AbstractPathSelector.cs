using System;
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector
{
	/// <summary>
	/// Abstract base implementation of <see cref="IPathSelector<TNode>"/>.
	/// It determines the path of nodes to select during creation. It does 
	/// this by using methods <see cref="IsTargetNode"/> as well as 
	/// <see cref="SelectChildNode"/> to distinct if a node class path should 
	/// be selected (wanted).
	/// </summary>
	public abstract class AbstractPathSelector<TNode> : IPathSelector<TNode>
		where TNode : class, INode<TNode>
	{
		/// <summary>
		/// When true, a missing child makes Select return null instead of throwing.
		/// </summary>
		private readonly bool isNullSelectionAllowed;

		/// <summary>
		/// Determines if the given node is the target node.
		/// </summary>
		/// <param name="node">
		/// The node to check <paramref name="node"/> for.
		/// </param>
		/// <returns>
		/// True if the given <paramref name="node"/> is the target, 
		/// otherwise false.
		/// </returns>
		protected abstract bool IsTargetNode(TNode node);
		/// <summary>
		/// Selects the next child node by using the given parent node.
		/// </summary>
		/// <param name="parent">
		/// The <paramref name="parent"/> node to use to select the next child.
		/// </param>
		/// <returns>
		/// The child node to select next.
		/// </returns>
		protected abstract TNode SelectChildNode(TNode parent);

		private readonly List<TNode> selectedNodes;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="root">
		/// The <paramref name="root"/> to use as start for this path selector.
		/// </param>
		/// <param name="isNullSelectionAllowed">
		/// The <paramref name="isNullSelectionAllowed"/> flag to determine if
		/// a null selection is allowed as a result.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if given <paramref name="root"/> is null.
		/// </exception>
		protected AbstractPathSelector(TNode root, bool isNullSelectionAllowed)
		{
			if (root == null)
			{
				throw new ArgumentNullException("root");
			}

			// The path always starts with the root, so a successful selection holds at least one
			// node.
			selectedNodes = new List<TNode>() { root };

			this.isNullSelectionAllowed = isNullSelectionAllowed;
		}

		/// <summary>
		/// Selects a sequence of nodes until a target node has been found.
		/// </summary>
		/// <returns>
		/// A sequence of selected nodes.
		/// </returns>
		public IEnumerable<TNode> Select()
		{
			// Select keeps appending to selectedNodes, so each instance supports one walk.
			while (true)
			{
				// get current node from end of list
				var currentNode = selectedNodes[selectedNodes.Count - 1];

				// check if current node is target
				if (IsTargetNode(currentNode))
				{
					return selectedNodes;
				}

				// no target -> current node must be a container
				if (!currentNode.IsContainer)
				{
					// Non-container nodes are leaves; only the target may be one.
					throw new InvalidOperationException("container node expected");
				}

				// current node is a container -> select child node to walk
				// down the tree and repeat at the beginning
				var childNode = SelectChildNode(currentNode);

				// if result is null then throw an excpetion
				// if null values are allowed then just return null
				if (childNode == null)
				{
					if (isNullSelectionAllowed)
					{
						return null;
					}
					throw new InvalidOperationException("no child node selectable");
				}

				// Else walk down the tree and store the node in the list
				selectedNodes.Add(childNode);
			}
		}
	}
}
