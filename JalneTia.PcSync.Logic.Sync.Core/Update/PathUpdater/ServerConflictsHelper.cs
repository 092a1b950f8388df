/*
 * Renames, on the server, one child of a scanned server directory whose name clashes
 * case-insensitively with a sibling. The constructor validates every input. ResolveConflict then
 * finds the clashing child and passes it to the server operations for an automatic rename. The new
 * name must avoid every existing name in any case and fit a path length limit.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater
{
	using NLog;

	using System;
	using System.Collections.Generic;

	using JalneTia.PcSync.Logic.Sync.Common;
	using JalneTia.PcSync.Logic.Sync.Common.Contracts;
	using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
	using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
	using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

	public class ServerConflictsHelper : IServerConflictsHelper
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly IContext dirContext;
		private readonly IServerScanNode dirNode;
		private readonly string childName;
		private readonly IServerOperations serverOperations;

		public ServerConflictsHelper(
			IContext dirContext, IServerScanNode dirNode, string childName, IServerOperations serverOperations)
		{
			if (dirContext == null)
			{
				throw new ArgumentNullException("dirContext");
			}

			if (dirNode == null)
			{
				throw new ArgumentNullException("dirNode");
			}

			if (dirNode.IsContainer == false)
			{
				throw new ArgumentException("node must be a container", "dirNode");
			}

			if ((string.IsNullOrEmpty(childName)))
			{
				throw new ArgumentException("name must not be null or empty", "childName");
			}

			if (serverOperations == null)
			{
				throw new ArgumentNullException("serverOperations");
			}

			this.dirContext = dirContext;
			this.dirNode = dirNode;
			this.childName = childName;
			this.serverOperations = serverOperations;

			Logger.Debug("dir path: " + this.dirContext.Path);
			Logger.Debug("child name: " + childName);
		}

		public void ResolveConflict()
		{
			// only follow up actions with case insensitive matches

			IServerScanNode conflictingChildNode = this.FindConflictingChildNode();

			this.RenameNode(conflictingChildNode);
		}

		private IServerScanNode FindConflictingChildNode()
		{
			// Returns the first case-insensitive match in enumeration order that is a file or a
			// non-alias container. If only alias containers match, InvalidOperationException is
			// thrown.
			foreach (IServerScanNode childNode in this.dirNode.ChildNodesValues)
			{
				// The childNode could be an alias folder. In this case, we want to continue the loop
				// if we find a case insensitive match.
				if (string.Equals(this.childName, childNode.Key, StringComparison.OrdinalIgnoreCase))
				{
					if (childNode.IsContainer == false)
					{
						return childNode;
					}

					if (childNode.Data.ResourceType.Equals("aliascontainer") == false)
					{
						return childNode;
					}
				}
			}

			throw new InvalidOperationException("no conflicting child node found");
		}

		private void RenameNode(IServerScanNode childNode)
		{
			var resource = new Resource(childNode.Data.ResourceType, childNode.Data.ResourceId);

			// create existing child names
			var existingChildNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Names compare case-insensitively, so the new name cannot differ from an existing one
			// only by case.
			foreach (string existingChildName in this.dirNode.ChildNodesKeys)
			{
				existingChildNames.Add(existingChildName);
			}

			// 249 assumes file name with '/' prefix
			int dirPathLength = this.dirContext.Path.Length;
			// For a directory path '/docs' of 5 characters the limit is 244.
			int maxLength = 249 - dirPathLength;

			// The child's MetaEtag and current key go along with the existing names and the length
			// limit.
			this.serverOperations.AutoRenameFileIfNotChanged(
				this.dirContext, resource, childNode.Data.MetaEtag, childNode.Key, existingChildNames, maxLength);
		}
	}
}
