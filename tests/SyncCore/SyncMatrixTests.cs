/*
 * Every test checks which sync action the digest of a verified joined node picks, runs that action
 * through the client operations and the server operations, and then looks at the local sync
 * folder, the server's folder tree and the list of finished downloads. The constructor writes the
 * local files, takes one client scan snapshot and hangs it under a joined root. Node takes each
 * node's client side from that snapshot, and ServerFile or ServerDir creates the server side
 * first. Run asserts the chosen action, its phase and the workflow state it ends in, then returns
 * the node with the result folded in, so a later Run can continue from it.
 */
using System;
using System.IO;
using System.Linq;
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
using Tests.ServerAccess;
using Tests.WholeSync;
using Xunit;

namespace Tests.SyncCore
{
    /// <summary>
    /// The action that each joined node's digest takes from SyncMatrix, run as SyncActionPathUpdater
    /// runs it, through ClientOperations over the sync folder that a session's client scanner
    /// watches and ServerOperations against the stand-in, wired as SyncWorkerConfigurator wires
    /// them (they share the download area and the transfer folder).
    /// </summary>
    public class SyncMatrixTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of the class for each test, so each test starts from the files
        /// written in the constructor, and Dispose removes them again.
        /// </summary>
        private readonly SyncedAccount account = new SyncedAccount();
        private readonly ServerAccessSetup server;
        private readonly ClientOperations clientOperations;
        /// <summary>
        /// Node reads client children from this root, and Run puts it first in each action's path.
        /// </summary>
        private readonly IJoinedNode root;

        public SyncMatrixTests()
        {
            server = account.Server;
            // A "name=content" entry is a file and a trailing "/" marks a folder, the same form
            // that SyncedAccount.Tree gives back. The files are written before the scanner starts,
            // so the snapshot includes them.
            account.WriteLocal(
                "up.txt=new here", "same.txt=same", "gone-on-server.txt=gone", "server-changed.txt=old",
                "client-changed.txt=edited", "both.txt=mine", "both-same.txt=agreed", "Excluded/x.txt=x", "LocalDir/", "moved.txt=moved", "Dir/");
            // The session id is ignored. The scanner is also handed to
            // ClientScanTreeEtagValidator, so client operations compare etags against this scan.
            IScanner<IClientScanNode> scanner = account.StartScanner((balanced, abortForwarder, sessionId) => account.ClientScanner.Configure(balanced, abortForwarder));
            clientOperations = new ClientOperations(server.AbortForwarder, server.DownloadArea, server.TransferDir, new RenameCandidateGenerator(),
                new ClientScanTreeEtagValidator(scanner), new FileCdashComputer(), account, account.Settings.SyncFolderPath);
            // The server root carries no children, and each Node gets its own ServerScanNode
            // instead of a child of this one.
            IServerScanData serverRoot = new ServerScanData();
            root = new JoinedNode(new JoinedData()
                .SetClientScanNode(SyncedAccount.Snapshot(scanner, r => true).RootNode)
                .SetServerScanNode(new ServerScanNode(serverRoot.SetResourceType("aliascontainer").SetResourceId("ROOT"))));
        }

        [Fact]
        public void ChangesOnOneSideAreCarriedToTheOther()
        {
            // up.txt exists only locally, with no archive and no server copy, so it is uploaded.
            // Run's result is dropped, so the reuse flags are read from a freshly built node.
            Run(Node("up.txt", null, null), typeof(NormalAblankCfile1Sblank), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal(FileReuseFlags.ServerDestination, Node("up.txt", null, null).TotalDigest.SyncAction.FileReuseFlags);

            // down.txt has no local file, so the client lookup in Node finds nothing and the
            // server copy is downloaded. The archive then records its content hash.
            var downloaded = Run(Node("down.txt", null, ServerFile("down.txt", "down")), typeof(NormalAblankCblankSfile1), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal(SyncedAccount.Cdash("down"), downloaded.Data.ArchiveData.Cdash64);
            Assert.Equal("down", File.ReadAllText(account.LocalPath("down.txt")));

            // A new folder stops the phase: what is below it waits for the rescan that shows it.
            Run(Node("NewDir", null, ServerDir("NewDir")), typeof(NormalAblankCblankSdir), SyncPhase.DirectoryPrepare, WorkflowState.ImmediateRescanRequested);
            Assert.True(Directory.Exists(account.LocalPath("NewDir")));
            // LocalDir is a local-only folder, so it is created on the server. Like NewDir, it
            // stops the phase with an immediate rescan.
            Run(Node("LocalDir", null, null), typeof(NormalAblankCdirSblank), SyncPhase.DirectoryPrepare, WorkflowState.ImmediateRescanRequested);

            // The archive and the local file both hold "old" and only the server changed, so the
            // local file is replaced.
            Run(Node("server-changed.txt", Archive("old"), ServerFile("server-changed.txt", "new")), typeof(NormalAfile1Cfile1Sfile2Sh), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal("new", File.ReadAllText(account.LocalPath("server-changed.txt")));
            // Downsynced keeps the order of the two downloads and notes whether each one added or
            // replaced a file.
            Assert.Equal(new[] { "down.txt Added", "server-changed.txt Replaced" }, account.Downsynced);

            // Only the client differs from the archive ("edited" against "original"), so the file
            // is uploaded.
            Run(Node("client-changed.txt", Archive("original"), ServerFile("client-changed.txt", "original")), typeof(NormalAfile1Cfile2Sfile1Nshorsh), SyncPhase.Other, WorkflowState.FutureRescanRequested);

            // The client guard refuses an etag other than the scanned one.
            Assert.Throws<PreconditionFailedSyncException>(() => clientOperations.MoveFileToTrashIfNotChanged(new Context("/"), new NodePath("/gone-on-server.txt"), "stale"));
            // The local file still matches the archive and the server copy is gone, so the local
            // file goes to the trash and the archive record is cleared.
            var trashed = Run(Node("gone-on-server.txt", Archive("gone"), null), typeof(NormalAfile1Cfile1Sblank), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Null(trashed.Data.ArchiveData);
            Assert.False(File.Exists(account.LocalPath("gone-on-server.txt")));

            Run(Node("gone-here.txt", Archive("kept"), ServerFile("gone-here.txt", "kept")), typeof(NormalAfile1CblankSfile1Nshorsh), SyncPhase.Other, WorkflowState.FutureRescanRequested);

            // Archive, client and server all hold "same", so a null distance means no action is
            // required anywhere below the node.
            var unchanged = Node("same.txt", Archive("same"), ServerFile("same.txt", "same"));
            Assert.IsType<NormalAfile1Cfile1Sfile1>(unchanged.TotalDigest.SyncAction);
            Assert.Null(unchanged.TotalDigest.DistanceToRequiredSyncAction);

            Assert.Equal(new[] { "down.txt", "server-changed.txt" }, Downloads());
            // Sorted by ordinal, so upper-case names come first. Files that were only trashed or
            // left alone on the server do not appear.
            Assert.Equal(
                new[] { "LocalDir/", "NewDir/", "client-changed.txt=edited", "down.txt=down", "same.txt=same", "server-changed.txt=new", "up.txt=new here" },
                SyncedAccount.Tree(server.RootFolder));
            Assert.True(File.Exists(Path.Combine(server.RootFolder, "..", "TRASH", "gone-here.txt")));
        }

        [Fact]
        public void ChangesOnBothSidesKeepBothVersions()
        {
            // Different changes: the archive record goes, then the local file is renamed aside.
            var node = Run(Node("both.txt", Archive("base"), ServerFile("both.txt", "theirs")), typeof(NormalAfile1Cfile2Sfile3Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Run(node, typeof(NormalAblankCfile1Sfile2Sh), SyncPhase.Other, WorkflowState.ImmediateRescanRequested);
            Assert.False(File.Exists(account.LocalPath("both.txt")));
            Assert.Equal("mine", File.ReadAllText(account.LocalPath("both (1).txt")));

            // The same change on both sides only updates the archive.
            node = Run(Node("both-same.txt", Archive("base"), ServerFile("both-same.txt", "agreed")), typeof(NormalAfile1Cfile2Sfile2Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            // The second step writes the archive so that all three sides agree, which leaves only
            // the no-op action.
            node = Run(node, typeof(NormalAblankCfile1Sfile1Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Assert.IsType<NormalAfile1Cfile1Sfile1>(node.TotalDigest.SyncAction);

            // Deleted here, changed there: the server's version comes back.
            node = Run(Node("edited-there.txt", Archive("base"), ServerFile("edited-there.txt", "edited")), typeof(NormalAfile1CblankSfile2Sh), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            // With the archive gone, the missing local file counts as never synced, so the
            // server's edited copy is downloaded.
            Run(node, typeof(NormalAblankCblankSfile1), SyncPhase.Other, WorkflowState.FutureRescanRequested);
            Assert.Equal("edited", File.ReadAllText(account.LocalPath("edited-there.txt")));

            Assert.Equal(new[] { "edited-there.txt" }, Downloads());
            Assert.Equal(new[] { "both-same.txt=agreed", "both.txt=theirs", "edited-there.txt=edited" }, SyncedAccount.Tree(server.RootFolder));
        }

        [Fact]
        public void AnExcludedFolderLeavesTheClient()
        {
            // The folder has a directory archive record and a local copy, but the server side is
            // hinted as excluded. The first step reworks the archive, and the second removes the
            // local folder while the server keeps it.
            var node = Run(Node("Excluded", ArchiveData.GetDirInstance(), ServerDir("Excluded").SetIsExcludedHint(true)), typeof(ExcludedAnotblankCwildSdir), SyncPhase.ArchiveRework, WorkflowState.UseSyncAction);
            Run(node, typeof(ExcludedAblankCdirSdir), SyncPhase.Other, WorkflowState.ImmediateRescanRequested);
            Assert.False(Directory.Exists(account.LocalPath("Excluded")));

            // With no local folder and no archive there is nothing to run, so only the chosen
            // action type is checked.
            Assert.IsType<ExcludedAblankCblankSdir>(Node("Other", null, ServerDir("Other").SetIsExcludedHint(true)).TotalDigest.SyncAction);
            Assert.Equal(new[] { "Excluded/", "Other/" }, SyncedAccount.Tree(server.RootFolder));
        }

        [Fact]
        public void AFileMovedOnTheServerIsMovedHereNotDownloaded()
        {
            // The file is uploaded into the server's Dir folder, while the archive and the local
            // copy stay at the root.
            var movedFile = ServerFile("moved.txt", "moved", new Resource(ResourceType.Container, ServerDir("Dir").ResourceId));
            IServerScanNode serverDir = new ServerScanNode(server.Child(Resource.Root, "Dir").Data).AddChildNode(new ServerScanNode(movedFile));
            var dir = new JoinedNode(new JoinedData().SetName("dir").SetArchiveData(ArchiveData.GetDirInstance())
                    .SetClientScanNode(root.Data.ClientScanNode.TryGetChildNode("Dir")).SetServerScanNode(serverDir).SetWorkflowState(WorkflowState.UseSyncAction))
                .AddChildNode(new JoinedNode(new JoinedData().SetName("moved.txt").SetServerScanNode(serverDir.TryGetChildNode("moved.txt")).SetWorkflowState(WorkflowState.UseSyncAction)));
            var tree = root.AddChildNode(Node("moved.txt", Archive("moved"), null)).AddChildNode(dir);

            var composer = new TasksComposerFactory(new TaskFactory(new NodePathSelectorFactory<IJoinedNode>(), new SyncResultPathUpdaterFactory(), clientOperations, server.Operations)).Create();
            composer.Compose(tree);
            tree = Assert.Single(composer.Tasks).Execute(tree);

            Assert.Equal("moved", File.ReadAllText(account.LocalPath(Path.Combine("Dir", "moved.txt"))));
            Assert.False(File.Exists(account.LocalPath("moved.txt")));
            Assert.DoesNotContain(account.LocalPath("dir"), Directory.GetDirectories(account.Settings.SyncFolderPath));
            Assert.Equal(SyncedAccount.Cdash("moved"), tree.TryGetChildNode("dir").TryGetChildNode("moved.txt").Data.ArchiveData.Cdash64);
            Assert.True(tree.TotalDigest.HasNestedFutureRescanRequest);
            Assert.Empty(Downloads());
            Assert.Equal(new[] { "Dir/", "Dir/moved.txt=moved" }, SyncedAccount.Tree(server.RootFolder));
        }

        public void Dispose()
        {
            account.Dispose();
        }

        private static IArchiveData Archive(string content)
        {
            // The same content hash is passed for both hash arguments. The size is the character
            // count, which matches the byte count for the ASCII contents used here.
            return ArchiveData.GetFileInstance(SyncedAccount.Cdash(content), SyncedAccount.Cdash(content), content.Length);
        }

        /// <summary>
        /// The files downloaded from the server so far.
        /// </summary>
        private string[] Downloads()
        {
            // Only finished downloads are kept, in the order the listener recorded them. Failed or
            // in-progress events and all uploads are left out.
            return server.Listener.Progress
                .Where(progress => progress.Mode == FileHttpClientProgress.TransferMode.Download && progress.State == FileHttpClientProgress.TransferState.Succeeded)
                .Select(progress => progress.FileName).ToArray();
        }

        /// <summary>
        /// A new folder on the server, as its scan gives it.
        /// </summary>
        private IServerScanData ServerDir(string name)
        {
            // Creates the folder on the server as a side effect and returns its scan data.
            return server.CreateFolder(name).Data;
        }

        /// <summary>
        /// A new file on the server, as its scan gives it.
        /// </summary>
        private IServerScanData ServerFile(string name, string content, Resource folder = null)
        {
            folder = folder ?? Resource.Root;
            // Uploads first, so the scan data read back includes the new file's resource and etag.
            server.UploadNew(folder, name, content);
            return server.Child(folder, name).Data;
        }

        /// <summary>
        /// A verified joined node, as JoinedNodeUnverifiedPathUpdater leaves it.
        /// </summary>
        private IJoinedNode Node(string name, IArchiveData archive, IServerScanData serverData)
        {
            // The key is lower-cased while the client lookup uses the name as given. For example,
            // Node("Dir", …) gets key "dir" but still finds the client's "Dir".
            return new JoinedNode(new JoinedData()
                .SetName(name.ToLowerInvariant())
                .SetArchiveData(archive)
                .SetClientScanNode(root.Data.ClientScanNode.TryGetChildNode(name))
                .SetServerScanNode(serverData == null ? null : new ServerScanNode(serverData))
                .SetWorkflowState(WorkflowState.UseSyncAction));
        }

        /// <summary>
        /// Runs the node's action and puts its result into the node; a node left to wait for a
        /// rescan has no action to run on its old scan data.
        /// </summary>
        private IJoinedNode Run(IJoinedNode node, Type expectedAction, SyncPhase expectedPhase, WorkflowState expectedState)
        {
            // Checked before running: the action type, its phase, and a distance of zero showing
            // the action sits on this node itself.
            var action = node.TotalDigest.SyncAction;
            Assert.IsType(expectedAction, action);
            Assert.Equal(expectedPhase, action.SyncPhase);
            Assert.Equal(0u, node.TotalDigest.DistanceToRequiredSyncAction);

            // The context path is "/" plus the node key, and the tree path runs from root to node.
            var result = action.Sync(new SyncActionParams(new Context("/" + node.Key), new JoinedTreePath(new[] { root, node }), clientOperations, server.Operations));

            Assert.Equal(expectedState, result.WorkflowState);
            // Folding the result into the node makes the digest recompute, which the next three
            // asserts rely on.
            node = node.SetData(node.Data.SetArchiveData(result.ArchiveData).SetWorkflowState(result.WorkflowState));
            // Each rescan flag is set only when the matching state was returned. An action remains
            // only while the state is UseSyncAction.
            Assert.Equal(expectedState == WorkflowState.FutureRescanRequested, node.TotalDigest.HasNestedFutureRescanRequest);
            Assert.Equal(expectedState == WorkflowState.ImmediateRescanRequested, node.TotalDigest.HasNestedImmediateRescanRequest);
            Assert.Equal(expectedState == WorkflowState.UseSyncAction, node.TotalDigest.SyncAction != null);
            return node;
        }
    }
}
