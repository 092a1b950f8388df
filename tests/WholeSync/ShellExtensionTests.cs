/*
 * Drives the shell extension's requests against a synced account: a local file is synced first.
 * The test then asks for the synced folder list, per-item sync status, the context menu and its
 * share action. After the session stops, it checks that nothing reads as synced any more. Share
 * results and Explorer notices arrive on engine threads in SyncedAccount's recorder lists, so the
 * test waits for them and reads them under the locks the recorders take.
 */
namespace Tests.WholeSync
{
    using System.Collections.Generic;
    using System.Linq;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
    using Tests.RestFs;
    using Tests.ServerAccess;
    using Xunit;

    public class ShellExtensionTests
    {
        [Fact]
        public void ExplorerIsToldTheSyncedFolderItsStatusAndOfferedToShareAFolderAsALink()
        {
            using (var account = new SyncedAccount())
            {
                account.WriteLocal("Docs/a.txt=a");
                account.Start();
                IShellExtensionRequests shell = account.Shell;

                // The folder list holds the sync root lower-cased with backslashes, and status
                // lookups ignore case, so "docs/A.TXT" still finds the synced file.
                Assert.Equal(new[] { @"c:\smartdrive" }, shell.GetDirectories());
                Assert.Equal(FileSystemItemSyncStatus.Insync, shell.GetSyncStatus(account.ExplorerPath("Docs"), 0x10));
                Assert.Equal(FileSystemItemSyncStatus.Insync, shell.GetSyncStatus(account.ExplorerPath("docs/A.TXT"), 0x20));
                // Only synced items below the root are Insync: the root itself, an unsynced file
                // and a path outside the root all give Undefined.
                Assert.Equal(FileSystemItemSyncStatus.Undefined, shell.GetSyncStatus(account.ExplorerPath(string.Empty), 0x10));
                Assert.Equal(FileSystemItemSyncStatus.Undefined, shell.GetSyncStatus(account.ExplorerPath("Docs/b.txt"), 0x20));
                Assert.Equal(FileSystemItemSyncStatus.Undefined, shell.GetSyncStatus("C:/Other/a.txt", 0x20));
                Wait.For(() => { lock (account.ExplorerNotices) { return account.ExplorerNotices.Contains(@"c:\smartdrive\docs"); } });

                // The entry is offered for one synced folder only, and its id comes back as the action.
                account.AsDriveC(() =>
                {
                    IContextMenuItem item = shell.GetContextMenu(new List<string> { account.ExplorerPath("Docs") }).Single();
                    Assert.True(item.IsEnabled);
                    Assert.False(item.IsSeparator);
                    Assert.Equal(ContextMenuAction.EnableFolderSharing, item.Action);
                    // A file, or a selection that mixes a folder with a file, gets no entry;
                    // AsDriveC lets these Explorer-style paths reach the disk while the menu is
                    // built.
                    Assert.Empty(shell.GetContextMenu(new List<string> { account.ExplorerPath("Docs/a.txt") }));
                    Assert.Empty(shell.GetContextMenu(new List<string> { account.ExplorerPath("Docs"), account.ExplorerPath("Docs/a.txt") }));
                });

                shell.ExecuteContextMenuAction(new List<string> { account.ExplorerPath("Docs") }, ContextMenuAction.EnableFolderSharing);
                Wait.For(() => { lock (account.ShareResults) { return account.ShareResults.Count == 1; } });
                FolderShareActionResult result = account.ShareResults[0];
                Assert.Null(result.Exception);
                Assert.True(result.WasSuccessful);
                Assert.Equal("Docs", result.ShareName);
                Resource docs = ServerAccessSetup.ResourceOf(account.Server.Child(Resource.Root, "Docs"));
                Assert.Equal(account.Server.Shares.GetShareUri(account.Server.Context, docs), result.ShareUri);
                Assert.StartsWith("https://share.example.com/", result.ShareUri);
                Assert.EndsWith("?user=" + StandIn.UserName, result.ShareUri);

                // A path outside the synced folder ends the action without a result.
                account.Shell.ExecuteContextMenuActionThread("C:/Other/a.txt");
                Assert.Single(account.ShareResults);

                // Once the session ends, Explorer shows nothing synced.
                account.Stop();
                Assert.Empty(shell.GetDirectories());
                Assert.Equal(FileSystemItemSyncStatus.Undefined, shell.GetSyncStatus(account.ExplorerPath("Docs"), 0x10));
                // Exactly two directory-list refreshes have been announced across the start and
                // the stop.
                Assert.Equal(2, account.ExplorerNotices.Count(notice => notice == "directory list"));
            }
        }
    }
}
