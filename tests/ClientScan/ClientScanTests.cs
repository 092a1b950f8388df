/*
 * Checks the client scanner built for a synced account. A first snapshot of a small local tree
 * must give hashed file nodes, folder nodes, sizes and totals. Then a file is appended to, one is
 * added and an empty folder is deleted. A later snapshot must show just those changes, with the
 * untouched node kept as the same object and no tracking errors.
 */
using System;
using System.IO;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using Tests.WholeSync;
using Xunit;

namespace Tests.ClientScan
{
    public class ClientScanTests
    {
        /// <summary>
        /// The scanner that ClientScannerConfigurator builds for a session hashes the sync folder;
        /// then the watcher's events make it inspect just the changed parts again.
        /// </summary>
        [Fact]
        public void ScanHashesTheFolderAndFollowsTheWatcher()
        {
            using (var account = new SyncedAccount())
            {
                // Entries are paths below the sync folder: "name=text" writes a file with that
                // text, and a trailing slash makes an empty folder, as the size and container
                // checks below confirm.
                account.WriteLocal("a.txt=hello", "sub/b.txt=world", "empty/");
                IScanner<IClientScanNode> scanner = account.StartScanner((balanced, abortForwarder, sessionId) => account.ClientScanner.Configure(balanced, abortForwarder));
                IClientScanNode root = SyncedAccount.Snapshot(scanner, r => true).RootNode;

                Assert.Equal(new[] { "a.txt", "empty", "sub" }, root.ChildNodesKeys.OrderBy(key => key, StringComparer.Ordinal));
                var a = root.TryGetChildNode("a.txt").Data;
                Assert.False(a.IsDir);
                Assert.Equal(5, a.Size);
                Assert.Equal(SyncedAccount.Cdash("hello"), a.Cdash64);
                Assert.NotEmpty(a.Etag);
                var b = root.TryGetChildNode("sub").TryGetChildNode("b.txt");
                Assert.Equal(SyncedAccount.Cdash("world"), b.Data.Cdash64);
                Assert.True(root.TryGetChildNode("empty").IsContainer);
                Assert.Equal(0, root.TryGetChildNode("empty").ChildNodesCount);
                Assert.Equal(2, root.TotalDigest.ScannedFiles);
                // There are two files of 5 bytes each, for "hello" and "world", and the empty
                // folder adds no bytes, so the total is 10.
                Assert.Equal(10, root.TotalDigest.ScannedBytes);
                ClientScanState lastState = account.ClientScanStates.Last();
                Assert.False(lastState.IsDirty);
                Assert.Equal(10, lastState.ScannedBytes);

                File.AppendAllText(account.LocalPath("a.txt"), "!");
                File.WriteAllText(account.LocalPath(Path.Combine("sub", "c.txt")), "new");
                Directory.Delete(account.LocalPath("empty"));
                // The condition needs all three changes at once: the folder gone, c.txt hashed and
                // a.txt rehashed.
                IClientScanNode changed = SyncedAccount.Snapshot(scanner, r =>
                    r.TryGetChildNode("empty") == null
                    && r.TryGetChildNode("sub").TryGetChildNode("c.txt")?.Data.Cdash64 == SyncedAccount.Cdash("new")
                    && r.TryGetChildNode("a.txt").Data.Cdash64 == SyncedAccount.Cdash("hello!")).RootNode;

                Assert.Equal(6, changed.TryGetChildNode("a.txt").Data.Size);
                Assert.NotEqual(root.Data.Etag, changed.Data.Etag);
                Assert.NotEqual(root.TryGetChildNode("sub").Data.Etag, changed.TryGetChildNode("sub").Data.Etag);
                // The untouched b.txt node is the very same object, so only the changed parts were
                // inspected again.
                Assert.Same(b, changed.TryGetChildNode("sub").TryGetChildNode("b.txt"));
                // The total is 6 bytes for "hello!", 5 for "world" and 3 for "new", which makes
                // 14.
                Assert.Equal(14, changed.TotalDigest.ScannedBytes);
                Assert.Empty(account.Tracking.Errors);
            }
        }
    }
}
