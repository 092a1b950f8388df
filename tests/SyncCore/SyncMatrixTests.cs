using System;
using System.Collections.Generic;
using System.IO;
using JalneTia.PcSync.Logic.Sync.ClientAccess;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.Core.Action.Excluded;
using JalneTia.PcSync.Logic.Sync.Core.Action.Normal;
using JalneTia.PcSync.Logic.Sync.Core.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Action;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse;
using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update;
using JalneTia.PcSync.Logic.Sync.Core.Node;
using JalneTia.PcSync.Logic.Sync.Core.Update;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using Tests.ClientScan;
using Xunit;

namespace Tests.SyncCore
{
    /// <summary>
    /// The action that each joined node's digest takes from SyncMatrix, run as SyncActionPathUpdater
    /// runs it: on the client through ClientOperations over a scanned folder, on the server
    /// through this class, which records the calls (018's ServerOperations is not in the build).
    /// </summary>
    public class SyncMatrixTests : IDisposable, IServerOperations, IFileDownsyncListener
    {
        private readonly ScannedFolder folder = new ScannedFolder(
            "up.txt=new here", "same.txt=same", "gone-on-server.txt=gone", "server-changed.txt=old",
            "client-changed.txt=edited", "both.txt=mine", "both-same.txt=agreed", "Excluded/x.txt=x", "LocalDir/", "moved.txt=moved", "Dir/");

        private readonly List<string> serverCalls = new List<string>();
        private readonly List<string> downsynced = new List<string>();
        private readonly Dictionary<string, string> serverContents = new Dictionary<string, string>();
        private readonly DownloadArea downloadArea;
        private readonly ClientOperations clientOperations;
        private readonly IJoinedNode root;

        public SyncMatrixTests()
        {
            downloadArea = new DownloadArea(folder.Root);
            clientOperations = new ClientOperations(folder.AbortForwarder, downloadArea,
                new TransferDir(Path.Combine(folder.Root, "transfer")), new RenameCandidateGenerator(),
                new ClientScanTreeEtagValidator(folder.Scanner), new FileCdashComputer(), this, folder.SyncPath(string.Empty));
            IServerScanData serverRoot = new ServerScanData();
            root = new JoinedNode(new JoinedData()
                .SetClientScanNode(folder.WaitForSnapshot(r => true))
                .SetServerScanNode(new ServerScanNode(serverRoot.SetResourceType("aliascontainer").SetResourceId("ROOT"))));
        }

        [Fact]
        public void ChangesOnOneSideAreCarriedToTheOther()
        {
            Run(Node("up.txt", null, null), typeof(NormalAblankCfile1Sblank), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal(FileReuseFlags.ServerDestination, Node("up.txt", null, null).TotalDigest.SyncAction.FileReuseFlags);

            var downloaded = Run(Node("down.txt", null, ServerFile("down.txt", "down")), typeof(NormalAblankCblankSfile1), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal(ScannedFolder.Cdash("down"), downloaded.Data.ArchiveData.Cdash64);
            Assert.Equal("down", File.ReadAllText(folder.SyncPath("down.txt")));

            // A new folder stops the phase: what is below it waits for the rescan that shows it.
            Run(Node("NewDir", null, ServerDir("NewDir")), typeof(NormalAblankCblankSdir), SyncPhase.DirectoryPrepare, WorkflowState.ImmediateRescanRequested);
            Assert.True(Directory.Exists(folder.SyncPath("NewDir")));
            Run(Node("LocalDir", null, null), typeof(NormalAblankCdirSblank), SyncPhase.DirectoryPrepare, WorkflowState.ImmediateRescanRequested);

            Run(Node("server-changed.txt", Archive("old"), ServerFile("server-changed.txt", "new")), typeof(NormalAfile1Cfile1Sfile2Sh), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal("new", File.ReadAllText(folder.SyncPath("server-changed.txt")));
            Assert.Equal(new[] { "down.txt Added", "server-changed.txt Replaced" }, downsynced);

            Run(Node("client-changed.txt", Archive("original"), ServerFile("client-changed.txt", "original")), typeof(NormalAfile1Cfile2Sfile1Nshorsh), SyncPhase.Other, WorkflowState.FutureRescanRequested);

            // The client guard refuses an etag other than the scanned one.
            Assert.Throws<PreconditionFailedSyncException>(() => clientOperations.MoveFileToTrashIfNotChanged(new Context("/"), new NodePath("/gone-on-server.txt"), "stale"));
            var trashed = Run(Node("gone-on-server.txt", Archive("gone"), null), typeof(NormalAfile1Cfile1Sblank), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Null(trashed.Data.ArchiveData);
            Assert.False(File.Exists(folder.SyncPath("gone-on-server.txt")));

            Run(Node("gone-here.txt", Archive("kept"), ServerFile("gone-here.txt", "kept")), typeof(NormalAfile1CblankSfile1Nshorsh), SyncPhase.Other, WorkflowState.FutureRescanRequested);

            var unchanged = Node("same.txt", Archive("same"), ServerFile("same.txt", "same"));
            Assert.IsType<NormalAfile1Cfile1Sfile1>(unchanged.TotalDigest.SyncAction);
            Assert.Null(unchanged.TotalDigest.DistanceToRequiredSyncAction);

            Assert.Equal(new[]
            {
                "upload up.txt into ROOT: new here",
                "download down.txt",
                "mkdir LocalDir in ROOT",
                "download server-changed.txt",
                "overwrite id-client-changed.txt meta-client-changed.txt: edited",
                "trash id-gone-here.txt meta-gone-here.txt",
            }, serverCalls);
        }

        [Fact]
        public void ChangesOnBothSidesKeepBothVersions()
        {
            // Different changes: the archive record goes, then the local file is renamed aside.
            var node = Run(Node("both.txt", Archive("base"), ServerFile("both.txt", "theirs")), typeof(NormalAfile1Cfile2Sfile3Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Run(node, typeof(NormalAblankCfile1Sfile2Sh), SyncPhase.Other, WorkflowState.ImmediateRescanRequested);
            Assert.False(File.Exists(folder.SyncPath("both.txt")));
            Assert.Equal("mine", File.ReadAllText(folder.SyncPath("both (1).txt")));

            // The same change on both sides only updates the archive.
            node = Run(Node("both-same.txt", Archive("base"), ServerFile("both-same.txt", "agreed")), typeof(NormalAfile1Cfile2Sfile2Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            node = Run(node, typeof(NormalAblankCfile1Sfile1Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Assert.IsType<NormalAfile1Cfile1Sfile1>(node.TotalDigest.SyncAction);

            // Deleted here, changed there: the server's version comes back.
            node = Run(Node("edited-there.txt", Archive("base"), ServerFile("edited-there.txt", "edited")), typeof(NormalAfile1CblankSfile2Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Run(node, typeof(NormalAblankCblankSfile1), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal("edited", File.ReadAllText(folder.SyncPath("edited-there.txt")));

            Assert.Equal(new[] { "download edited-there.txt" }, serverCalls);
        }

        [Fact]
        public void AnExcludedFolderLeavesTheClient()
        {
            var node = Run(Node("Excluded", ArchiveData.GetDirInstance(), ServerDir("Excluded").SetIsExcludedHint(true)), typeof(ExcludedAnotblankCwildSdir), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Run(node, typeof(ExcludedAblankCdirSdir), SyncPhase.Other, WorkflowState.ImmediateRescanRequested);
            Assert.False(Directory.Exists(folder.SyncPath("Excluded")));

            Assert.IsType<ExcludedAblankCblankSdir>(Node("Other", null, ServerDir("Other").SetIsExcludedHint(true)).TotalDigest.SyncAction);
            Assert.Empty(serverCalls);
        }

        [Fact]
        public void AFileMovedOnTheServerIsMovedHereNotDownloaded()
        {
            IServerScanNode serverDir = new ServerScanNode(ServerDir("Dir"));
            serverDir = serverDir.AddChildNode(new ServerScanNode(ServerFile("moved.txt", "moved")));
            var dir = new JoinedNode(new JoinedData().SetName("dir").SetArchiveData(ArchiveData.GetDirInstance())
                    .SetClientScanNode(root.Data.ClientScanNode.TryGetChildNode("Dir")).SetServerScanNode(serverDir).SetWorkflowState(WorkflowState.UseSyncAction))
                .AddChildNode(new JoinedNode(new JoinedData().SetName("moved.txt").SetServerScanNode(serverDir.TryGetChildNode("moved.txt")).SetWorkflowState(WorkflowState.UseSyncAction)));
            var tree = root.AddChildNode(Node("moved.txt", Archive("moved"), null)).AddChildNode(dir);

            var composer = new TasksComposerFactory(new TaskFactory(new NodePathSelectorFactory<IJoinedNode>(), new SyncResultPathUpdaterFactory(), clientOperations, this)).Create();
            composer.Compose(tree);
            tree = Assert.Single(composer.Tasks).Execute(tree);

            Assert.Equal("moved", File.ReadAllText(folder.SyncPath(Path.Combine("Dir", "moved.txt"))));
            Assert.False(File.Exists(folder.SyncPath("moved.txt")));
            Assert.DoesNotContain(folder.SyncPath("dir"), Directory.GetDirectories(folder.SyncPath(string.Empty)));
            Assert.Equal(ScannedFolder.Cdash("moved"), tree.TryGetChildNode("dir").TryGetChildNode("moved.txt").Data.ArchiveData.Cdash64);
            Assert.True(tree.TotalDigest.HasNestedFutureRescanRequest);
            Assert.Empty(serverCalls);
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        public void MoveResourceToTrashIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag)
        {
            serverCalls.Add("trash " + sourceResource.Id + " " + sourceMetaEtag);
        }

        public void DownloadFileToDownloadAreaIfSourceFileNotChanged(IContext context, string originalFileName, Resource sourceFileResource, string sourceFileMetaEtag, string sourceFileContentEtag)
        {
            serverCalls.Add("download " + originalFileName);
            var item = downloadArea.GetFileItem(sourceFileContentEtag);
            File.WriteAllText(item.GetTempDataPath(), serverContents[sourceFileContentEtag]);
            item.SetDataFromTempData();
        }

        public void CreateDirectoryIfMissing(IContext context, Resource parentResource, string newDirectoryName)
        {
            serverCalls.Add("mkdir " + newDirectoryName + " in " + parentResource.Id);
        }

        public UploadResult UploadFileFromTransferAreaIfDestinationFileMissing(IContext context, Resource destinationParentDirResource, string originalFileName, string transferFileName, string fileName, Utc createdTime, Utc lastModifiedTime)
        {
            return Upload("upload " + fileName + " into " + destinationParentDirResource.Id, transferFileName);
        }

        public UploadResult UploadFileFromTransferAreaIfDestinationFileNotChanged(IContext context, Resource destinationFileResource, string destinationFileMetaEtag, string originalFileName, string transferFileName, Utc createdTime, Utc lastModifiedTime)
        {
            return Upload("overwrite " + destinationFileResource.Id + " " + destinationFileMetaEtag, transferFileName);
        }

        public void MoveResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource)
        {
            throw new NotSupportedException();
        }

        public void CopyResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource)
        {
            throw new NotSupportedException();
        }

        public void RenameResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string newName)
        {
            throw new NotSupportedException();
        }


        public void AutoRenameFileIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string oldFileName, ICollection<string> namesToSkip, int maxFileNameLength)
        {
            throw new NotSupportedException();
        }

        public void UpdateFileWin32Properties(Resource destinationFileResource, Utc createdTime, Utc lastModifiedTime)
        {
            throw new NotSupportedException();
        }

        public void FileDownsynced(FileDownsyncInfo fileDownsyncInfo)
        {
            downsynced.Add(fileDownsyncInfo.FileName + " " + fileDownsyncInfo.Result);
        }

        private static IArchiveData Archive(string content)
        {
            return ArchiveData.GetFileInstance(ScannedFolder.Cdash(content), ScannedFolder.Cdash(content), content.Length);
        }

        private static IServerScanData ServerDir(string name)
        {
            IServerScanData data = new ServerScanData();
            return data.SetName(name).SetResourceType("container").SetResourceId("id-" + name).SetMetaEtag("meta-" + name);
        }

        private IServerScanData ServerFile(string name, string content)
        {
            serverContents[ScannedFolder.Cdash(content)] = content;
            var now = new Utc(DateTime.UtcNow);
            return ServerDir(name).SetResourceType("file").SetContentEtag(ScannedFolder.Cdash(content))
                .SetSize(content.Length).SetCreatedTime(now).SetLastModifiedTime(now);
        }

        /// <summary>
        /// A verified joined node, as JoinedNodeUnverifiedPathUpdater leaves it.
        /// </summary>
        private IJoinedNode Node(string name, IArchiveData archive, IServerScanData server)
        {
            return new JoinedNode(new JoinedData()
                .SetName(name.ToLowerInvariant())
                .SetArchiveData(archive)
                .SetClientScanNode(root.Data.ClientScanNode.TryGetChildNode(name))
                .SetServerScanNode(server == null ? null : new ServerScanNode(server))
                .SetWorkflowState(WorkflowState.UseSyncAction));
        }

        /// <summary>
        /// Runs the node's action and puts its result into the node; a node left to wait for a
        /// rescan has no action to run on its old scan data.
        /// </summary>
        private IJoinedNode Run(IJoinedNode node, Type expectedAction, SyncPhase expectedPhase, WorkflowState expectedState)
        {
            var action = node.TotalDigest.SyncAction;
            Assert.IsType(expectedAction, action);
            Assert.Equal(expectedPhase, action.SyncPhase);
            Assert.Equal(0u, node.TotalDigest.DistanceToRequiredSyncAction);

            var result = action.Sync(new SyncActionParams(new Context("/" + node.Key), new JoinedTreePath(new[] { root, node }), clientOperations, this));

            Assert.Equal(expectedState, result.WorkflowState);
            node = node.SetData(node.Data.SetArchiveData(result.ArchiveData).SetWorkflowState(result.WorkflowState));
            Assert.Equal(expectedState == WorkflowState.FutureRescanRequested, node.TotalDigest.HasNestedFutureRescanRequest);
            Assert.Equal(expectedState == WorkflowState.ImmediateRescanRequested, node.TotalDigest.HasNestedImmediateRescanRequest);
            Assert.Equal(expectedState == WorkflowState.UseSyncAction, node.TotalDigest.SyncAction != null);
            return node;
        }

        private UploadResult Upload(string call, string transferFileName)
        {
            var content = File.ReadAllText(Path.Combine(folder.Root, "transfer", transferFileName));
            serverCalls.Add(call + ": " + content);
            return new UploadResult(ScannedFolder.Cdash(content));
        }
    }
}
