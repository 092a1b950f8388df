using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector
{
	/// <summary>
	/// Abstract base implementation of <see cref="IPathSelector<TNode>"/>.
	/// It determines the path of nodes to select during creation by using
	/// the distance of nodes to the target node. So this class only 
	/// defines the simple abstract method <see cref="GetDistanceToTargetNode" />.
	/// </summary>
	public abstract class AbstractPathSelectorByDistance<TNode> : AbstractPathSelector<TNode>
		where TNode : class, INode<TNode>
	{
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
		protected AbstractPathSelectorByDistance(TNode root, bool isNullSelectionAllowed)
			: base(root, isNullSelectionAllowed)
		{
		}

		/// <summary>
		/// Gets the distance to the target node by using the given node.
		/// </summary>
		/// <param name="node">
		/// The <paramref name="node"/> to get the distance for.
		/// </param>
		/// <returns>
		/// Null if target node not reachable, 
		/// 0 if the node is the target node,
		/// otherwise greater than 0.
		/// </returns>
		protected abstract uint? GetDistanceToTargetNode(TNode node);

		/// <summary>
		/// Determines if the given node is the target node by using 
		/// <see cref="GetDistanceToTargetNode"/>.
		/// </summary>
		/// <param name="node">
		/// The node to check <paramref name="node"/> for.
		/// </param>
		/// <returns>
		/// True if the given <paramref name="node"/> is the target, 
		/// otherwise false.
		/// </returns>
		protected override bool IsTargetNode(TNode node)
		{
			// A null distance throws, so every node on the walk must report one.
			return 0 == GetDistanceToTargetNodeAndCheckForValue(node);
		}

		/// <summary>
		/// Selects the next child node by using the given parent node.
		/// </summary>
		/// <param name="parent">
		/// The <paramref name="parent"/> node to use to select the next child.
		/// </param>
		/// <returns>
		/// The child node to select next.
		/// </returns>
		protected override TNode SelectChildNode(TNode parent)
		{
			// The distance of the next child has to be the distance of
			// the current node (parent) - 1.
			uint? nextChildDistance = GetDistanceToTargetNodeAndCheckForValue(parent) - 1;

			// Now loop over all child nodes and check if the current child
			// distance matches. If it matches return the child node.
			foreach (TNode childNode in parent.ChildNodesValues)
			{
				// Children are checked without throwing, so unreachable children are skipped.
				uint? childDistance = GetDistanceToTargetNode(childNode);
				if (childDistance != null && (nextChildDistance == childDistance))
				{
					// found child
					return childNode;
				}
			}

			// If no child node was found return null
			return null;
		}

		private uint? GetDistanceToTargetNodeAndCheckForValue(TNode node)
		{
			var distance = GetDistanceToTargetNode(node);
			if (distance == null)
			{
				throw new InvalidOperationException("missing distance value");
			}
			return distance;
		}
	}
}
