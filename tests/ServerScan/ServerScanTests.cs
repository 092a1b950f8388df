using System;
using System.IO;
using System.Linq;
using System.Threading;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;
using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository;
using JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathUpdater;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
using SharedCode.Interfaces;
using Xunit;

namespace Tests.ServerScan
{
    /// <summary>
    /// The scanner is put together as 007's ServerScannerConfigurator does it, with the in-memory
    /// server in place of the RestFs inspector. The class itself stands in for the parts of the
    /// session that are not in the build yet (016's error controller, 021's time provider, the
    /// tray's listeners and the user settings).
    /// </summary>
    public class ServerScanTests : IDisposable, ITimeProvider, ISyncProcessorErrorController,
        IServerScanStateListener, IBalancedStateListener, IUserConfiguration
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "serverscan-" + Guid.NewGuid().ToString("N"));
        private Exception unexpectedException;
        private ServerScanState lastState;

        public ServerScanTests()
        {
            Directory.CreateDirectory(dir);
        }

        [Fact]
        public void ScanCyclePublishesTotalsMarksExclusionsAndReloadsTheSavedTree()
        {
            var server = new InMemoryServer();
            server.Add("ROOT", "Docs", "container", "d1", 0);
            server.Add("d1", "a.txt", "file", "f1", 100);
            server.Add("d1", "b.txt", "file", "f2", 50);
            server.Add("ROOT", "photos", "container", "p1", 0);
            server.Add("p1", "c.jpg", "file", "f3", 1000);
            server.Add("ROOT", "Trash", "aliascontainer", "TRASH", 0);
            server.Add("ROOT", "Neue Dateianlagen", "container", "n1", 0);
            server.Add("ROOT", "top.txt", "file", "f4", 7);
            var choice = new ExclusionDirNode(string.Empty);
            choice.AddChild(new ExclusionDirNode("Photos"));
            new SelectiveSyncDialogResult(dir).PersistChanges(choice);

            TreeSnapshotEventArgs<IServerScanNode> snapshot = RunOneCycle(server);

            Assert.Null(unexpectedException);
            Assert.Equal(0UL, snapshot.Version);
            AssertScannedTree(snapshot.RootNode);
            Assert.False(lastState.IsDirty);
            Assert.Equal(1157, lastState.ScannedBytes);

            // The tree is saved on a worker thread: wait for the verified one, then a new session's
            // scanner starts from it, and only the root is asked again (NotModified).
            IServerScanTreeRepository savedTrees = new MetaDataStoreTreeRepository(
                new ServerScanNodeSerializer(), new MetaDataStoreJson(dir), "restfs_serverscantree");
            for (int i = 0; i < 500 && !IsVerified(savedTrees.LoadTree()); i++)
            {
                Thread.Sleep(10);
            }

            int inspectionsBefore = server.InspectionCount;
            snapshot = RunOneCycle(server);

            Assert.Equal(inspectionsBefore + 1, server.InspectionCount);
            AssertScannedTree(snapshot.RootNode);
        }

        [Fact]
        public void SelectiveSyncChoiceIsAppliedOnTheNextScanAndStaleEntriesAreDropped()
        {
            // The wizard saves the unticked folders; two of them were deleted on the server since.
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

            var store = new MetaDataStoreJson(dir);
            var marker = new ExclusionMarker(new SpecialFoldersExclusions(), new UserDefinedExclusions(store, this));
            IServerScanNode marked = marker.MarkExclusions(builder.Build());

            Assert.True(marked.GetChildNode("photos").Data.IsExcludedHint);
            Assert.False(marked.GetChildNode("Docs").Data.IsExcludedHint);
            ExclusionDirNode stored = ExclusionTreeSerializer.ReadFromMetaData(store);
            Assert.Equal(new[] { "Photos" }, stored.Children.Select(child => child.MappedName));

            // The wizard's folder tree shows the stored choice again; the root is then mixed.
            var summaryRoot = new SummaryDirNode(string.Empty, 0);
            summaryRoot.AddChild(new SummaryDirNode("Docs", 0));
            summaryRoot.AddChild(new SummaryDirNode("photos", 0));
            new SummaryTreeExclusionHelper(summaryRoot).AddExclusions(stored);
            Assert.Equal(new bool?[] { true, false }, summaryRoot.Children.Select(child => child.IsChecked));
            Assert.Null(summaryRoot.IsChecked);

            // Once the last excluded folder is gone as well, nothing stays excluded.
            marker.MarkExclusions(marked.RemoveChildNode("photos"));
            Assert.Null(ExclusionTreeSerializer.ReadFromMetaData(store));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static void AssertScannedTree(IServerScanNode root)
        {
            IServerScanDigest totals = root.TotalDigest;
            Assert.Null(totals.DistanceToUnverifiedNode);
            Assert.Equal(4, totals.ScannedFiles);
            Assert.Equal(1157, totals.ScannedBytes);
            Assert.Equal(5, totals.ScannedDirectories);
            Assert.Equal(ServerScanDataExclusionState.Implicitly, totals.ExclusionState);
            Assert.Equal(
                new[] { "Neue Dateianlagen", "Trash", "photos" },
                root.ChildNodesValues.Where(node => node.Data.IsExcludedHint).Select(node => node.Key).OrderBy(key => key, StringComparer.Ordinal));
        }

        private static bool IsVerified(IServerScanNode root)
        {
            return root != null && root.TotalDigest.DistanceToUnverifiedNode == null;
        }

        private TreeSnapshotEventArgs<IServerScanNode> RunOneCycle(InMemoryServer server)
        {
            var abortForwarder = new AbortForwarder();
            var metaDataStore = new MetaDataStoreJson(dir);
            var scanner = new ServerScanner(
                new CachingTreeRepository(new AsyncTreeRepository(
                    new MetaDataStoreTreeRepository(new ServerScanNodeSerializer(), metaDataStore, "restfs_serverscantree"))),
                new DefaultTreeUpdaterFactory<IServerScanNode>(
                    new ServerScanUnverifiedPathSelectorFactory(), new ServerScanUnverifiedPathUpdaterFactory(server)),
                new ExclusionMarker(new SpecialFoldersExclusions(), new UserDefinedExclusions(metaDataStore, this)),
                abortForwarder,
                this,
                new BalancedStateController(this),
                this,
                this);
            var thread = new Thread(scanner.Run);
            thread.Start();
            for (int i = 0; i < 3000 && scanner.LatestSuccessfulSnapshot == null && thread.IsAlive; i++)
            {
                Thread.Sleep(10);
            }

            abortForwarder.Abort();
            thread.Join();
            return scanner.LatestSuccessfulSnapshot;
        }

        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public void SleepSeconds(int seconds)
        {
            Thread.Sleep(seconds * 1000);
        }

        public void SleepMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public void SleepMilliseconds(int milliseconds, CancellationToken cancellationToken)
        {
            cancellationToken.WaitHandle.WaitOne(milliseconds);
        }

        public void SleepRandomMilliseconds(int minMilliseconds, int maxMilliseconds, CancellationToken cancellationToken)
        {
            SleepMilliseconds(minMilliseconds, cancellationToken);
        }

        public void HandleUnexpectedException(Exception ex, string errorTrackingEventName)
        {
            unexpectedException = ex;
        }

        public bool HandleExpectedException(Exception ex)
        {
            return ex is AbortRequestedException;
        }

        public void ServerScanStateChanged(ServerScanState newState)
        {
            lastState = newState;
        }

        public void BalancedStateChanged(bool newValue)
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public ulong LastQuota { get; set; }

        public string HashedUasAccountId { get; set; }
    }
}
