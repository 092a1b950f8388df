/*
 * Rebuilds one joined tree node for an unverified path from the current client and server scans,
 * then reconciles its children with the old ones. UpdateTargetNode runs the steps in order: client
 * children first, then server children merged by lowercased name, then old-node reconciliation,
 * each writing into the updatedTarget field. Two server children whose names differ only by case
 * stop the merge. The clashing name is renamed on the server, and the old node is returned in
 * state ImmediateRescanRequested.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
	using System;
	using System.Collections.Generic;

	using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
	using JalneTia.PcSync.Logic.Sync.Common;
	using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathUpdater;
	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
	using JalneTia.PcSync.Logic.Sync.Core.Node;
	using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

	/// <summary>Extend path, provide client and server new infos, relies on the fact that paths are identical.
	/// </summary>
	public class JoinedNodeUnverifiedPathUpdater : AbstractPathUpdater<IJoinedNode>
	{
		private readonly IServerConflictsHelperFactory serverConflictsHelperFactory;
		/// <summary>
		/// Empty means no conflict; UpdateFromServerScanNode sets it to the duplicated server key,
		/// and UpdateTargetNode and ResolveConflict read it.
		/// </summary>
		private string conflictingKey;
		/// <summary>
		/// Working node; each step assigns it the node returned by the child collection calls.
		/// </summary>
		private IJoinedNode updatedTarget;

		public JoinedNodeUnverifiedPathUpdater(
			IEnumerable<IJoinedNode> oldNodes, IServerConflictsHelperFactory serverConflictsHelperFactory)
			: base(oldNodes)
		{
			if (serverConflictsHelperFactory == null)
			{
				throw new ArgumentNullException("serverConflictsHelperFactory");
			}

			this.serverConflictsHelperFactory = serverConflictsHelperFactory;

			this.conflictingKey = string.Empty;
			this.updatedTarget = null;
		}

		protected override IJoinedNode UpdateTargetNode(IJoinedNode oldTarget)
		{
			// The rebuilt node starts from the old data with state UseSyncAction, and the scans
			// then supply its children.
			IJoinedData data = oldTarget.Data.SetWorkflowState(WorkflowState.UseSyncAction);
			this.updatedTarget = new JoinedNode(data);
			this.UpdateFromClientScanNode();
			this.UpdateFromServerScanNode();

			// On a conflict the rebuilt node is discarded: the server rename runs first, then the
			// old node comes back with only its state changed.
			if (!string.IsNullOrEmpty(this.conflictingKey))
			{
				this.ResolveConflict();
				IJoinedData notValiddata = oldTarget.Data.SetWorkflowState(WorkflowState.ImmediateRescanRequested);
				IJoinedNode notValid = oldTarget.SetData(notValiddata);

				return notValid;
			}

			// Reconciling with old children happens only when no conflict was found.
			this.UpdateFromOldInfo(oldTarget);

			return this.updatedTarget;
		}

		// Override AbstractUpdateHelper by no changes at this site.
		protected override IJoinedNode PostProcessParentNode(IJoinedNode updatedParentNode, IJoinedNode updatedChildNode)
		{
			return updatedParentNode;
		}

		/// <summary>
		/// Invariant lowercasing makes names that differ only by case share one key, e.g.
		/// 'Report.TXT' and 'report.txt' both map to 'report.txt'.
		/// </summary>
		private static string MapKey(string name)
		{
			return name.ToLowerInvariant();
		}

		/// <summary>
		/// Two absent nodes match, one absent node counts as a change, and two present nodes match
		/// only on equal Etag; the server check below uses MetaEtag the same way.
		/// </summary>
		private static bool AreClientScanNodesMatching(IJoinedNode joinedNode1, IJoinedNode joinedNode2)
		{
			IClientScanNode node1 = joinedNode1.Data.ClientScanNode;
			IClientScanNode node2 = joinedNode2.Data.ClientScanNode;
			if (node1 == null && node2 == null)
			{
				return true;
			}

			return (node1 != null) && (node2 != null) && node1.Data.Etag.Equals(node2.Data.Etag);
		}

		private static bool AreServerScanNodesMatching(IJoinedNode joinedNode1, IJoinedNode joinedNode2)
		{
			IServerScanNode node1 = joinedNode1.Data.ServerScanNode;
			IServerScanNode node2 = joinedNode2.Data.ServerScanNode;

			if (node1 == null && node2 == null)
			{
				return true;
			}

			return (node1 != null) && (node2 != null) && node1.Data.MetaEtag.Equals(node2.Data.MetaEtag);
		}

		private void UpdateFromClientScanNode()
		{
			IClientScanNode container = this.updatedTarget.Data.ClientScanNode;
			// A missing or non-container client node contributes no children.
			if ((container == null) || (container.IsContainer == false))
			{
				return;
			}

			var newChildNodes = new List<IJoinedNode>();
			foreach (IClientScanNode childNode in container.ChildNodesValues)
			{
				// Each client child becomes a ScanUnverified node under its lowercased key, and
				// server data is merged into it afterwards.
				string key = MapKey(childNode.Key);
				var newChildNode = new JoinedNode(
					new JoinedData().SetName(key).SetClientScanNode(childNode).SetWorkflowState(WorkflowState.ScanUnverified));
				newChildNodes.Add(newChildNode);
			}

			this.updatedTarget = this.updatedTarget.AddChildNodeCollection(newChildNodes);
		}

		private void UpdateFromServerScanNode()
		{
			IServerScanNode container = this.updatedTarget.Data.ServerScanNode;
			if ((container == null) || (container.IsContainer == false))
			{
				return;
			}

			// Case-insensitive, so 'A.txt' followed by 'a.txt' fails the second Add and is
			// recorded as the conflict.
			var foundChildNodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var newChildNodes = new List<IJoinedNode>();
			var foundChildNodesContent = new List<IJoinedNode>();
			foreach (IServerScanNode childNode in container.ChildNodesValues)
			{
				string originalKey = childNode.Key;
				string key = MapKey(originalKey);
				if (foundChildNodes.Add(originalKey) == false)
				{
					this.conflictingKey = originalKey;
					// Returning here merges no server children at all; UpdateTargetNode then takes
					// the conflict path and discards this work.
					return;
				}

				// A client child with the same lowercased key receives the server node; otherwise
				// a server-only ScanUnverified node is created.
				IJoinedNode joinedNode = this.updatedTarget.TryGetChildNode(key);
				if (joinedNode == null)
				{
					var newChildNode = new JoinedNode(
						new JoinedData().SetName(key).SetWorkflowState(WorkflowState.ScanUnverified)
							.SetServerScanNode(childNode));
					newChildNodes.Add(newChildNode);
				}
				else
				{
					var newChildNode = new JoinedNode(joinedNode.Data.SetServerScanNode(childNode));
					foundChildNodesContent.Add(newChildNode);
				}
			}

			this.updatedTarget = this.updatedTarget.UpdateChildNodeCollection(foundChildNodesContent);
			this.updatedTarget = this.updatedTarget.AddChildNodeCollection(newChildNodes);
		}

		private void UpdateFromOldInfo(IJoinedNode oldTarget)
		{
			// With no rebuilt children the old children are never consulted.
			if (this.updatedTarget.ChildNodesCount == 0)
			{
				return;
			}

			var preservedNodes = new List<IJoinedNode>();
			// Old children with no rebuilt counterpart are dropped, and rebuilt children with no
			// old counterpart keep the state set by the merge.
			foreach (IJoinedNode oldJoinedNode in oldTarget.ChildNodesValues)
			{
				string key = oldJoinedNode.Key;
				IJoinedNode newJoinedNode = this.updatedTarget.TryGetChildNode(key);
				if (newJoinedNode == null)
				{
					continue;
				}

				bool areNodesMatching = AreClientScanNodesMatching(newJoinedNode, oldJoinedNode)
					&& AreServerScanNodesMatching(newJoinedNode, oldJoinedNode);
				if (areNodesMatching)
				{
					// client node and server node didn't change, so keep the old node
					preservedNodes.Add(oldJoinedNode);
					continue;
				}

				// client or server node has changed, so create up-to-date version and preserve actions/aspects
				IJoinedData data = oldJoinedNode.Data;
				// Only the scan nodes and state are replaced. For example, a child whose MetaEtag
				// changed keeps its other old data but gets both new scan nodes and
				// ScanUnverified.
				data = data.SetClientScanNode(newJoinedNode.Data.ClientScanNode);
				data = data.SetServerScanNode(newJoinedNode.Data.ServerScanNode);
				// handle as a completely new file
				data = data.SetWorkflowState(WorkflowState.ScanUnverified);
				newJoinedNode = oldJoinedNode.SetData(data);
				preservedNodes.Add(newJoinedNode);
			}

			this.updatedTarget = this.updatedTarget.UpdateChildNodeCollection(preservedNodes);
		}

		private void ResolveConflict()
		{
			// The old path's server location becomes the rename context. The directory scan node
			// is the container whose children held the duplicate, which satisfies the helper's
			// container check.
			var oldJoinedTreePath = new JoinedTreePath(this.OldNodes);
			string oldServerDirPath = oldJoinedTreePath.GetServerNodePath().ToString();
			var dirContext = new Context(oldServerDirPath);
			IServerScanNode dirNode = this.updatedTarget.Data.ServerScanNode;
			IServerConflictsHelper helper = this.serverConflictsHelperFactory.Create(
				dirContext, dirNode, this.conflictingKey);
			helper.ResolveConflict();
		}
	}
}
