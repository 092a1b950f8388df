using System;
using System.IO;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using Xunit;

namespace Tests.ClientScan
{
    public class ClientScanTests
    {
        [Fact]
        public void ScanHashesTheFolderAndFollowsTheWatcher()
        {
            using (var folder = new ScannedFolder("a.txt=hello", "sub/b.txt=world", "empty/"))
            {
                IClientScanNode root = folder.WaitForSnapshot(r => true);

                Assert.Equal(new[] { "a.txt", "empty", "sub" }, root.ChildNodesKeys.OrderBy(key => key, StringComparer.Ordinal));
                var a = root.TryGetChildNode("a.txt").Data;
                Assert.False(a.IsDir);
                Assert.Equal(5, a.Size);
                Assert.Equal(ScannedFolder.Cdash("hello"), a.Cdash64);
                Assert.NotEmpty(a.Etag);
                var b = root.TryGetChildNode("sub").TryGetChildNode("b.txt");
                Assert.Equal(ScannedFolder.Cdash("world"), b.Data.Cdash64);
                Assert.True(root.TryGetChildNode("empty").IsContainer);
                Assert.Equal(0, root.TryGetChildNode("empty").ChildNodesCount);
                Assert.Equal(2, root.TotalDigest.ScannedFiles);
                Assert.Equal(10, root.TotalDigest.ScannedBytes);
                Assert.False(folder.LastState.IsDirty);
                Assert.Equal(10, folder.LastState.ScannedBytes);

                // The watcher's events make the scanner inspect just the changed parts again.
                File.AppendAllText(folder.SyncPath("a.txt"), "!");
                File.WriteAllText(folder.SyncPath(Path.Combine("sub", "c.txt")), "new");
                Directory.Delete(folder.SyncPath("empty"));
                IClientScanNode changed = folder.WaitForSnapshot(r =>
                    r.TryGetChildNode("empty") == null
                    && r.TryGetChildNode("sub").TryGetChildNode("c.txt") != null
                    && r.TryGetChildNode("sub").TryGetChildNode("c.txt").Data.Cdash64 == ScannedFolder.Cdash("new")
                    && r.TryGetChildNode("a.txt").Data.Cdash64 == ScannedFolder.Cdash("hello!"));

                Assert.Equal(6, changed.TryGetChildNode("a.txt").Data.Size);
                Assert.NotEqual(root.Data.Etag, changed.Data.Etag);
                Assert.NotEqual(root.TryGetChildNode("sub").Data.Etag, changed.TryGetChildNode("sub").Data.Etag);
                Assert.Same(b, changed.TryGetChildNode("sub").TryGetChildNode("b.txt"));
                Assert.Equal(14, changed.TotalDigest.ScannedBytes);
                Assert.Null(folder.UnexpectedException);
            }
        }
    }
}
