using System;
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;


namespace JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater
{
	/// <summary>
	/// Abstract base implementation of <see cref="IPathUpdater<TNode>"/>.
	/// It uses methods <see cref="UpdateTargetNode"/> as well as 
	/// <see cref="PostProcessParentNode"/> to create new nodes out of old ones
	/// until all old nodes have been handled. The new root node will then be
	/// returned to the update caller.
	/// </summary>
	public abstract class AbstractPathUpdater<TNode> : IPathUpdater<TNode>
		where TNode : class, INode<TNode>
	{
		private int currentDepth;
		private TNode currentUpdatedNode;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="oldNodes">
		/// The nodes <paramref name="oldNodes"/> to use for this path updater.
		/// Normally this collection of <typeparamref name="TNode"/> is the
		/// result of a previous path selection. Since pat selection creates
		/// all used nodes that are on the path which is selected, it is okay
		/// to use the nodes to create new ones along the path to the root node
		/// (immutable node copies on the way back).
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if given <paramref name="oldNodes"/> is null.
		/// </exception>
		protected AbstractPathUpdater(IEnumerable<TNode> oldNodes)
		{
			if (oldNodes == null)
			{
				throw new ArgumentNullException("oldNodes");
			}

			// Copied into a list so it can be indexed by depth; index 0 is the root, the last
			// entry the target. An empty sequence makes Update throw.
			OldNodes = new List<TNode>(oldNodes);
		}

		/// <summary>
		/// Gets the old nodes used by this path updater to update them.
		/// </summary>
		protected List<TNode> OldNodes { get; private set; }


		/// <summary>
		/// Updates the <see cref="OldNodes"/> by calling 
		/// <see cref="UpdateTargetNode"/> and <see cref="PostProcessParentNode"/>
		/// to create a new list of <typeparamref name="TNode"/> starting with
		/// the root.
		/// </summary>
		/// <returns>
		/// The new updated tree with the root node.
		/// </returns>
		public TNode Update()
		{
			// Start to update ("leaf")
			currentDepth = OldNodes.Count - 1;
			// The target may become null, which removes it from its parent below.
			currentUpdatedNode = UpdateTargetNode(OldNodes[currentDepth]);

			// Update nodes on the way back
			HandleNodesOnTheWayBack();

			// With a single old node this is the updated root itself, possibly null.
			return currentUpdatedNode;
		}

		private void HandleNodesOnTheWayBack()
		{
			// backup first old child
			// move down depth
			// remove child with key from backuped child
			// update child with result from before if not null
			// update node and assign child node result 

			while (currentDepth > 0)
			{
				var oldChildNode = OldNodes[currentDepth];
				var updatedChildNode = currentUpdatedNode;

				--currentDepth;
				TNode parentNode = OldNodes[currentDepth];
				// Removing the old child first lets a replacement with the same key be added; the
				// key must exist or KeyNotFoundException is thrown.
				TNode updatedParentNode = parentNode.RemoveChildNode(oldChildNode.Key);

				if (updatedChildNode != null)
				{
					updatedParentNode = updatedParentNode.AddChildNode(updatedChildNode);
				}

				// Runs for every ancestor, with the child null when the child was deleted.
				updatedParentNode = PostProcessParentNode(updatedParentNode, updatedChildNode);

				currentUpdatedNode = updatedParentNode;
			}
		}


		#region IPathUpdater<TNode> Members

		/// <summary>
		/// Updates the target node.
		/// </summary>
		/// <param name="oldTarget">
		/// The old target node.
		/// </param>
		/// <returns>
		/// The new target node.
		/// </returns>
		protected abstract TNode UpdateTargetNode(TNode oldTarget);

		/// <summary>
		/// Post-processes a found parent node.
		/// </summary>
		/// <param name="updatedParentNode">
		/// The updated parent node.
		/// </param>
		/// <param name="updatedChildNode">
		/// The updated child node of the old parent node.
		/// </param>
		/// <returns>
		/// The new post-processed parent node.
		/// </returns>
		protected abstract TNode PostProcessParentNode(TNode updatedParentNode, TNode updatedChildNode);

		#endregion
	}
}
