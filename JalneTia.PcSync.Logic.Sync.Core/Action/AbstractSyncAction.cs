/*
 * Provides the shared base for sync actions and the protected helpers that carry out one client-
 * or server-side step for the joined tree path in SyncActionParams. Each helper reads scan data
 * from that path, and often from its parent, then calls the client or server operations with the
 * etag captured at scan time, so the step is conditional on the item being unchanged since the
 * scan. Each helper returns a SyncActionResult that pairs new archive data, or null, with a
 * WorkflowState telling the caller to rescan at once, rescan later, or keep using the sync action.
 * Downloads stage the file in a download area and compute its cdash64 before loading it into
 * place, or, when contents already match, before clearing the staged copy. Uploads save the client
 * file to a transfer area first and then upload from there.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Action
{
	/// <summary>
	/// Only Sync is abstract; the virtual properties default to neutral values (phase Other, no
	/// reuse flags, zero transfer count and bytes, not an addition or modification), so a subclass
	/// overrides only those that apply to it.
	/// </summary>
	public abstract class AbstractSyncAction : ISyncAction
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Stores the pre-sync archive and scan snapshots plus the nested-change flag; the private
		/// setters keep them fixed after construction, read-only to subclasses.
		/// </summary>
		protected AbstractSyncAction(
			IArchiveData oldArchiveData,
			IClientScanNode oldClientScanNode,
			IServerScanNode oldServerScanNode,
			bool hasNestedAdditionsOrModifications)
		{
			OldArchiveData = oldArchiveData;
			OldClientScanNode = oldClientScanNode;
			OldServerScanNode = oldServerScanNode;
			HasNestedAdditionsOrModifications = hasNestedAdditionsOrModifications;
		}

		public abstract SyncActionResult Sync(SyncActionParams syncActionParams);

		public virtual SyncPhase SyncPhase
		{
			get { return SyncPhase.Other; }
		}

		public virtual FileReuseFlags FileReuseFlags
		{
			get { return FileReuseFlags.None; }
		}

		/// <summary>
		/// Zero here means the action contributes no file to transfer totals unless a subclass
		/// overrides it.
		/// </summary>
		public virtual int TransferFileCount
		{
			get { return 0; }
		}

		public virtual long TransferFileBytes
		{
			get { return 0; }
		}

		public virtual bool IsAdditionOrModification
		{
			get { return false; }
		}

		protected IArchiveData OldArchiveData { get; private set; }
		protected IClientScanNode OldClientScanNode { get; private set; }
		protected IServerScanNode OldServerScanNode { get; private set; }
		protected bool HasNestedAdditionsOrModifications { get; private set; }

		/// <summary>
		/// The client scan etag makes the trash move conditional; the result carries null archive
		/// data and requests an immediate rescan, while the file variant below only requests a
		/// future one.
		/// </summary>
		protected SyncActionResult MoveClientDirectoryToTrash(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			string etag = joinedTreePath.GetClientScanNodeData().Etag;

			syncActionParams.ClientOperations.MoveDirectoryToTrashIfNotChanged(syncActionParams.Context, clientNodePath, etag);
			return new SyncActionResult(null, WorkflowState.ImmediateRescanRequested);
		}

		protected SyncActionResult MoveClientFileToTrash(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			string etag = joinedTreePath.GetClientScanNodeData().Etag;

			syncActionParams.ClientOperations.MoveFileToTrashIfNotChanged(syncActionParams.Context, clientNodePath, etag);
			return new SyncActionResult(null, WorkflowState.FutureRescanRequested);
		}

		/// <summary>
		/// The server item is identified by type and id and guarded by its MetaEtag; a File
		/// resource leads to a future rescan, and any other resource type leads to an immediate
		/// one.
		/// </summary>
		protected SyncActionResult MoveServerResourceToTrash(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IServerScanData serverScanNodeData = syncActionParams.JoinedTreePath.GetServerScanNodeData();
			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			string metaEtag = serverScanNodeData.MetaEtag;

			syncActionParams.ServerOperations.MoveResourceToTrashIfNotChanged(syncActionParams.Context, resource, metaEtag);
			WorkflowState workflowState = (resource.Type == ResourceType.File) ? 
				WorkflowState.FutureRescanRequested : WorkflowState.ImmediateRescanRequested;
			return new SyncActionResult(null, workflowState);
		}

		/// <summary>
		/// The new directory sits under the parent's client path and takes the name from the server
		/// scan data; the archive gets a directory entry and an immediate rescan follows so its
		/// contents can be handled next.
		/// </summary>
		protected SyncActionResult CreateClientDirectory(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath parentClientNodePath = joinedTreePath.ParentTreePath().GetClientNodePath();
			string name = joinedTreePath.GetServerScanNodeData().Name;

			syncActionParams.ClientOperations.CreateDirectoryIfMissing(syncActionParams.Context, parentClientNodePath, name);

			// Update Archive and WorkflowState. Note that the directory is postHandled as its descendants
			// have yet to change.
			return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.ImmediateRescanRequested);
		}

		/// <summary>
		/// Mirror of CreateClientDirectory: the parent is the server resource from the parent's
		/// scan data, and the name comes from the client scan data.
		/// </summary>
		protected SyncActionResult CreateServerDirectory(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			IServerScanData serverScanNodeData = joinedTreePath.ParentTreePath().GetServerScanNodeData();
			Resource parentResource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			string name = joinedTreePath.GetClientScanNodeData().Name;

			syncActionParams.ServerOperations.CreateDirectoryIfMissing(syncActionParams.Context, parentResource, name);

			// Update Archive and WorkflowState. Note that the directory is postHandled as its descendants
			// have yet to change.
			return new SyncActionResult(ArchiveData.GetDirInstance(), WorkflowState.ImmediateRescanRequested);
		}

		/// <summary>
		/// Renames the client file to a name that no sibling already uses and that fits the length
		/// limit, guarded by its scan etag; no archive data is returned and an immediate rescan is
		/// requested.
		/// </summary>
		protected SyncActionResult AutoRenameClientFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			IClientScanData clientScanNodeData = joinedTreePath.GetClientScanNodeData();
			string etag = clientScanNodeData.Etag;
			string name = clientScanNodeData.Name;

			IJoinedTreePath parentJoinedTreePath = joinedTreePath.ParentTreePath();
			var childNodeKeys = parentJoinedTreePath.GetTarget().ChildNodesKeys;
			// OrdinalIgnoreCase makes "Report.txt" and "REPORT.TXT" count as the same occupied
			// key, so the new name cannot differ from a sibling only by case; duplicate keys
			// simply collapse.
			var occupiedKeys = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { };
			foreach (string childNodeKey in childNodeKeys)
			{
				occupiedKeys.Add(childNodeKey);
			}

			// (260 - "\\?\" = 4) - (Longest leg + Separator + trailing null + Required extension margin) = 249 - (Longest leg + Separator + 4)
			// Note that we assume enough room for the new root node name in the clientNodePath ("D://" etc.) and the '\' separator.
			int parentPathLength = parentJoinedTreePath.GetClientNodePath().ToString().Length;
			// Example: a parent client path of 60 characters gives maxLength 189. A parent path
			// longer than 249 characters yields a negative value, which is passed on unchanged.
			int maxLength = 249 - parentPathLength;
			syncActionParams.ClientOperations.AutoRenameFileIfNotChanged(syncActionParams.Context, clientNodePath, etag, name, occupiedKeys, maxLength);
			// Clear PostData
			return new SyncActionResult(null, WorkflowState.ImmediateRescanRequested);
		}

		/// <summary>
		/// Server counterpart of AutoRenameClientFile: the file is identified by resource and
		/// guarded by MetaEtag, but the occupied keys and the length limit still come from the
		/// parent's children and its client path.
		/// </summary>
		protected SyncActionResult AutoRenameServerFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			IServerScanData serverScanNodeData = joinedTreePath.GetServerScanNodeData();
			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			string metaEtag = serverScanNodeData.MetaEtag;
			string name = serverScanNodeData.Name;

			IJoinedTreePath parentJoinedTreePath = joinedTreePath.ParentTreePath();
			var childNodeKeys = parentJoinedTreePath.GetTarget().ChildNodesKeys;
			var occupiedKeys = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { };
			foreach (string childNodeKey in childNodeKeys)
			{
				occupiedKeys.Add(childNodeKey);
			}

			// (260 - "\\?\" = 4) - (Longest leg + Separator + trailing null + Required extension margin) = 249 - (Longest leg + Separator + 4)
			// Note that we assume enough room for the new root node name in the clientNodePath ("D://" etc.) and the '\' separator.
			int parentPathLength = parentJoinedTreePath.GetClientNodePath().ToString().Length;
			int maxLength = 249 - parentPathLength;
			syncActionParams.ServerOperations.AutoRenameFileIfNotChanged(syncActionParams.Context, resource, metaEtag, name, occupiedKeys, maxLength);
			// Clear PostData
			return new SyncActionResult(null, WorkflowState.ImmediateRescanRequested);
		}

		/// <summary>
		/// The order matters: the server file is staged only if its meta and content etags still
		/// match, the cdash64 is computed from the staged copy keyed by ContentEtag, and it is
		/// loaded to the client path only if nothing exists there yet.
		/// </summary>
		protected SyncActionResult DownloadMissingFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();

			IServerScanData serverScanNodeData = joinedTreePath.GetServerScanNodeData();
			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			syncActionParams.ServerOperations.DownloadFileToDownloadAreaIfSourceFileNotChanged(syncActionParams.Context, serverScanNodeData.Name, resource, serverScanNodeData.MetaEtag, serverScanNodeData.ContentEtag);

			string cdash64 = syncActionParams.ClientOperations.ComputeFileCdash64InDownloadArea(syncActionParams.Context, serverScanNodeData.ContentEtag);

			syncActionParams.ClientOperations.LoadFileFromDownloadAreaIfDestinationFileMissing(syncActionParams.Context, clientNodePath, serverScanNodeData.ContentEtag, serverScanNodeData.CreatedTime, serverScanNodeData.LastModifiedTime);

			// Update Archive, WorkflowState and PostData
			return new SyncActionResult(ArchiveData.GetFileInstance(serverScanNodeData.ContentEtag, cdash64, serverScanNodeData.Size), WorkflowState.FutureRescanRequested);
		}

		/// <summary>
		/// Same staging sequence as DownloadMissingFile, but the final load replaces the client
		/// file and is guarded by the client etag taken from the scan, not by the file being
		/// absent.
		/// </summary>
		protected SyncActionResult DownloadAndOverwriteFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;

			IServerScanData serverScanNodeData = joinedTreePath.GetServerScanNodeData();
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			string clientEtag = joinedTreePath.GetClientScanNodeData().Etag;

			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			syncActionParams.ServerOperations.DownloadFileToDownloadAreaIfSourceFileNotChanged(syncActionParams.Context, serverScanNodeData.Name, resource, serverScanNodeData.MetaEtag, serverScanNodeData.ContentEtag);

			string cdash64 = syncActionParams.ClientOperations.ComputeFileCdash64InDownloadArea(syncActionParams.Context, serverScanNodeData.ContentEtag);

			syncActionParams.ClientOperations.LoadFileFromDownloadAreaIfDestinationFileNotChanged(syncActionParams.Context, clientNodePath, clientEtag, serverScanNodeData.ContentEtag, serverScanNodeData.CreatedTime, serverScanNodeData.LastModifiedTime);

			// Update Archive, WorkflowState and PostData
			return new SyncActionResult(ArchiveData.GetFileInstance(serverScanNodeData.ContentEtag, cdash64, serverScanNodeData.Size), WorkflowState.FutureRescanRequested);
		}

		/// <summary>
		/// Handles a file present on both sides: the server copy is staged first, and its cdash64
		/// decides whether the local file must be moved aside.
		/// </summary>
		protected SyncActionResult DownloadAndPossiblyRenameExistingFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			IServerScanData serverScanNodeData = joinedTreePath.GetServerScanNodeData();
			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();

			syncActionParams.ServerOperations.DownloadFileToDownloadAreaIfSourceFileNotChanged(syncActionParams.Context, serverScanNodeData.Name, resource, serverScanNodeData.MetaEtag, serverScanNodeData.ContentEtag);
			string newCdash64 = syncActionParams.ClientOperations.ComputeFileCdash64InDownloadArea(syncActionParams.Context, serverScanNodeData.ContentEtag);

			IClientScanData clientScanNodeData = joinedTreePath.GetClientScanNodeData();
			string oldCdash64 = clientScanNodeData.Cdash64;
			// Equal cdash64 values mean the contents already match, so the staged copy is
			// discarded, nothing is renamed, and the archive takes the server ContentEtag with the
			// client's cdash64 and size under UseSyncAction.
			if (oldCdash64.Equals(newCdash64))
			{
				syncActionParams.ClientOperations.ClearFileFromDownloadArea(serverScanNodeData.ContentEtag);
				return new SyncActionResult(ArchiveData.GetFileInstance(serverScanNodeData.ContentEtag, oldCdash64, clientScanNodeData.Size), WorkflowState.UseSyncAction);
			}

			string clientEtag = clientScanNodeData.Etag;
			string name = clientScanNodeData.Name;
			IJoinedTreePath parentJoinedTreePath = joinedTreePath.ParentTreePath();
			var childNodeKeys = parentJoinedTreePath.GetTarget().ChildNodesKeys;
			var occupiedKeys = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { };
			foreach (string childNodeKey in childNodeKeys)
			{
				occupiedKeys.Add(childNodeKey);
			}
			// (260 - "\\?\" = 4) - (Longest leg + Separator + trailing null + Required extension margin) = 249 - (Longest leg + Separator + 4)
			// Note that we assume enough room for the new root node name in the clientNodePath ("D://" etc.) and the '\' separator.
			int parentPathLength = parentJoinedTreePath.GetClientNodePath().ToString().Length;
			int maxLength = 249 - parentPathLength;
			// The existing local file is renamed out of the way under the same sibling-key and
			// length rules as AutoRenameClientFile, so the original location becomes free.
			syncActionParams.ClientOperations.AutoRenameFileIfNotChanged(syncActionParams.Context, clientNodePath, clientEtag, name, occupiedKeys, maxLength);

			// The path is requested again after the rename; loading uses the Missing variant
			// because the location should now be empty.
			NodePath vacatedClientNodePath = joinedTreePath.GetClientNodePath();
			syncActionParams.ClientOperations.LoadFileFromDownloadAreaIfDestinationFileMissing(syncActionParams.Context, vacatedClientNodePath, serverScanNodeData.ContentEtag, serverScanNodeData.CreatedTime, serverScanNodeData.LastModifiedTime);
			// The archive records the server etag, the new cdash64 and the server size; an
			// immediate rescan follows so the renamed local copy is picked up.
			return new SyncActionResult(ArchiveData.GetFileInstance(serverScanNodeData.ContentEtag, newCdash64, serverScanNodeData.Size), WorkflowState.ImmediateRescanRequested);
		}

		/// <summary>
		/// Saves the client file to the transfer area if its etag is unchanged, then uploads it
		/// under the parent's server resource only if no such file exists there.
		/// </summary>
		protected SyncActionResult UploadMissingFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			IClientScanData clientScanNodeData = joinedTreePath.GetClientScanNodeData();
			string transferPath = syncActionParams.ClientOperations.SaveFileToTransferAreaIfSourceFileNotChanged(syncActionParams.Context, clientNodePath, clientScanNodeData.Etag);

			IServerScanData serverScanNodeData = joinedTreePath.ParentTreePath().GetServerScanNodeData();
			Resource parentResource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			// Only the ContentEtag returned by the upload comes from the server; cdash64 and size
			// are taken from the client scan data.
			return new SyncActionResult(ArchiveData.GetFileInstance(
				syncActionParams.ServerOperations.UploadFileFromTransferAreaIfDestinationFileMissing(
					syncActionParams.Context, parentResource, clientScanNodeData.Name, transferPath, clientScanNodeData.Name, clientScanNodeData.CreatedTime, clientScanNodeData.LastModifiedTime
				).ContentEtag, clientScanNodeData.Cdash64, clientScanNodeData.Size), WorkflowState.FutureRescanRequested);
		}

		/// <summary>
		/// Like UploadMissingFile, but the upload replaces the existing server resource and is
		/// guarded by its MetaEtag from the scan.
		/// </summary>
		protected SyncActionResult UploadAndOverwriteFile(SyncActionParams syncActionParams)
		{
			Logger.Debug("+++");
			IJoinedTreePath joinedTreePath = syncActionParams.JoinedTreePath;
			NodePath clientNodePath = joinedTreePath.GetClientNodePath();
			IClientScanData clientScanNodeData = joinedTreePath.GetClientScanNodeData();
			string transferPath = syncActionParams.ClientOperations.SaveFileToTransferAreaIfSourceFileNotChanged(syncActionParams.Context, clientNodePath, clientScanNodeData.Etag);

			IServerScanData serverScanNodeData = joinedTreePath.GetServerScanNodeData();
			Resource resource = new Resource(serverScanNodeData.ResourceType, serverScanNodeData.ResourceId);
			string metaEtag = serverScanNodeData.MetaEtag;

			return new SyncActionResult(ArchiveData.GetFileInstance(
				syncActionParams.ServerOperations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
					syncActionParams.Context, resource, metaEtag, clientScanNodeData.Name, transferPath, clientScanNodeData.CreatedTime, clientScanNodeData.LastModifiedTime
				).ContentEtag, clientScanNodeData.Cdash64, clientScanNodeData.Size), WorkflowState.FutureRescanRequested);
		}
	}
}
