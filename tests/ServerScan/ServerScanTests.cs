using System;
using System.IO;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.ServerScan;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;
using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository;
using Tests.ServerAccess;
using Tests.WholeSync;
using Xunit;

namespace Tests.ServerScan
{
    public class ServerScanTests
    {
        /// <summary>
        /// The scanner that ServerScannerConfigurator builds for a session reads the stand-in
        /// through ServerAccess's ServerInspector. Once the tree is verified it marks the exclusions (the
        /// special folder and the user's choice, whose case differs from the server's) and
        /// publishes it; the tree is saved, and the next session's scanner starts from it and
        /// asks the server only for the root (not modified): one step between its first and last
        /// report.
        /// </summary>
        [Fact]
        public void ScanCyclePublishesTotalsMarksExclusionsAndReloadsTheSavedTree()
        {
            using (var account = new SyncedAccount())
            {
                ServerAccessSetup server = account.Server;
                foreach (string folder in new[] { "Docs", "photos", "Neue Dateianlagen" })
                {
                    server.Operations.CreateDirectoryIfMissing(server.Context, Resource.Root, folder);
                }

                Resource docs = ServerAccessSetup.ResourceOf(server.Child(Resource.Root, "Docs"));
                server.UploadNew(docs, "a.txt", new string('a', 100));
                server.UploadNew(docs, "b.txt", new string('b', 50));
                server.UploadNew(ServerAccessSetup.ResourceOf(server.Child(Resource.Root, "photos")), "c.jpg", new string('c', 1000));
                server.UploadNew(Resource.Root, "top.txt", "7 bytes");
                account.Exclude("Photos");

                TreeSnapshotEventArgs<IServerScanNode> snapshot = SyncedAccount.Snapshot(account.StartScanner<IServerScanNode>(account.ServerScanner.Configure), root => true);

                Assert.Empty(account.Tracking.Errors);
                Assert.Equal(0UL, snapshot.Version);
                AssertScannedTree(snapshot.RootNode);
                ServerScanState lastState = account.ServerScanStates.Last();
                Assert.False(lastState.IsDirty);
                Assert.Equal(1157, lastState.ScannedBytes);

                // The tree is saved on a worker thread: wait for the verified one.
                IServerScanTreeRepository savedTrees = new MetaDataStoreTreeRepository(
                    new ServerScanNodeSerializer(), new MetaDataStoreJson(account.Settings.UserDataFolderPath), "restfs_serverscantree");
                Wait.For(() => savedTrees.LoadTree()?.TotalDigest.DistanceToUnverifiedNode == null);

                int reportsBefore = account.ServerScanStates.Count;
                snapshot = SyncedAccount.Snapshot(account.StartScanner<IServerScanNode>(account.ServerScanner.Configure), root => true);

                Assert.Equal(reportsBefore + 3, account.ServerScanStates.Count);
                AssertScannedTree(snapshot.RootNode);
            }
        }

        /// <summary>
        /// The wizard saved the unticked folders; two of them were deleted on the server since and
        /// are dropped from the stored choice. The server's trash is always excluded.
        /// </summary>
        [Fact]
        public void SelectiveSyncChoiceIsAppliedOnTheNextScanAndStaleEntriesAreDropped()
        {
            string dir = Path.Combine(Path.GetTempPath(), "serverscan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var choice = new ExclusionDirNode(string.Empty);
                foreach (string name in new[] { "Old1", "Photos", "Old2" })
                {
                    choice.AddChild(new ExclusionDirNode(name));
                }

                new SelectiveSyncDialogResult(dir).PersistChanges(choice);
                var builder = new ServerScanNodeBuilder { ResourceType = "aliascontainer", ResourceId = "ROOT" };
                foreach (string name in new[] { "Docs", "photos" })
                {
                    builder.AddChild(new ServerScanNodeBuilder { Name = name, ResourceType = "container", ResourceId = name });
                }

                builder.AddChild(new ServerScanNodeBuilder { Name = "Trash", ResourceType = "aliascontainer", ResourceId = "TRASH" });

                // Put together as ServerScannerConfigurator does.
                var store = new MetaDataStoreJson(dir);
                var marker = new ExclusionMarker(new SpecialFoldersExclusions(), new UserDefinedExclusions(store, new UserSettings()));
                IServerScanNode marked = marker.MarkExclusions(builder.Build());

                Assert.True(marked.GetChildNode("photos").Data.IsExcludedHint);
                Assert.True(marked.GetChildNode("Trash").Data.IsExcludedHint);
                Assert.False(marked.GetChildNode("Docs").Data.IsExcludedHint);
                ExclusionDirNode stored = ExclusionTreeSerializer.ReadFromMetaData(store);
                Assert.Equal(new[] { "Photos" }, stored.Children.Select(child => child.MappedName));

                // Once the last excluded folder is gone as well, nothing stays excluded.
                marker.MarkExclusions(marked.RemoveChildNode("photos"));
                Assert.Null(ExclusionTreeSerializer.ReadFromMetaData(store));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void AssertScannedTree(IServerScanNode root)
        {
            IServerScanDigest totals = root.TotalDigest;
            Assert.Null(totals.DistanceToUnverifiedNode);
            Assert.Equal(4, totals.ScannedFiles);
            Assert.Equal(1157, totals.ScannedBytes);
            Assert.Equal(4, totals.ScannedDirectories);
            Assert.Equal(ServerScanDataExclusionState.Implicitly, totals.ExclusionState);
            Assert.Equal(
                new[] { "Neue Dateianlagen", "photos" },
                root.ChildNodesValues.Where(node => node.Data.IsExcludedHint).Select(node => node.Key).OrderBy(key => key, StringComparer.Ordinal));
        }
    }
}
