/*
 * Runs end-to-end tests that drive the sync engine through a SyncedAccount fixture against a test
 * server, and compares both sides as flat tree listings. The first test seeds content on both
 * sides and syncs. It then changes both sides, syncs again, and checks the trees, the server
 * resource identity, the run-state sequence and the tracked errors. The second test runs the
 * selective sync analysis and reads which top-level server folders come out checked. A private
 * helper walks a name path from the server root to a scan node, which the tests use for etags and
 * resource ids.
 */
namespace Tests.WholeSync
{
    using System.IO;
    using System.Linq;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Core;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using Tests.RestFs;
    using Tests.ServerAccess;
    using Xunit;

    public class WholeSyncTests
    {
        [Fact]
        public void TheEngineKeepsTheFolderAndTheAccountInSync_ChangesOnBothSidesAreKeptAsTwoFiles()
        {
            using (var account = new SyncedAccount())
            {
                ServerAccessSetup server = account.Server;
                // Entries use "path=content" for files and a trailing "/" for folders, which is
                // the same form the assertions compare against Tree output.
                account.WriteLocal("Reports/q1.txt=q1", "Reports/q2.txt=q2", "Reports/q3.txt=q3", "todo.txt=todo", "draft.txt=draft", "Empty/");
                server.Operations.CreateDirectoryIfMissing(server.Context, Resource.Root, "Shared");
                server.Operations.CreateDirectoryIfMissing(server.Context, Resource.Root, "Archive");
                Resource shared = ServerAccessSetup.ResourceOf(server.Child(Resource.Root, "Shared"));
                server.UploadNew(shared, "plan.txt", "plan");
                server.UploadNew(shared, "budget.txt", "budget");
                server.UploadNew(shared, "notes.txt", "notes");
                server.UploadNew(Resource.Root, "readme.txt", "readme");
                server.UploadNew(ServerAccessSetup.ResourceOf(server.Child(Resource.Root, "Archive")), "old.txt", "old");
                // The exclusion is set before the first Start, so Archive and its file stay on the
                // server only, as the server-side assertion below expects.
                account.Exclude("Archive");

                // The first sync brings each side's files and folders to the other; the excluded
                // folder stays on the server only.
                account.Start();
                account.Stop();
                string[] synced =
                {
                    "Empty/", "Reports/", "Reports/q1.txt=q1", "Reports/q2.txt=q2", "Reports/q3.txt=q3", "Shared/", "Shared/budget.txt=budget",
                    "Shared/notes.txt=notes", "Shared/plan.txt=plan", "draft.txt=draft", "readme.txt=readme", "todo.txt=todo",
                };
                Assert.Equal(synced, SyncedAccount.Tree(account.Settings.SyncFolderPath));
                // Concat needs no re-sort here because "Archive/" sorts ahead of "Empty/" in the
                // listing order that Tree returns.
                Assert.Equal(new[] { "Archive/", "Archive/old.txt=old" }.Concat(synced), SyncedAccount.Tree(server.RootFolder));
                // The id is captured before the local rename so that the check after the second
                // sync can show the server kept the same resource.
                string q1Id = Child(server, "Reports", "q1.txt").Data.ResourceId;

                // An edit, a rename, a move and a delete on each side, and the same file edited on
                // both.
                account.WriteLocal("todo.txt=todo 2");
                // These changes are made straight on disk and not through the fixture, so only the
                // next sync's scan can find them.
                File.Move(account.LocalPath("Reports/q1.txt"), account.LocalPath("Reports/q1-final.txt"));
                File.Move(account.LocalPath("Reports/q2.txt"), account.LocalPath("Empty/q2.txt"));
                File.Delete(account.LocalPath("Reports/q3.txt"));
                account.WriteLocal("draft.txt=draft here");
                // Each server change first reads a fresh node, because the conditional operations
                // take the current MetaEtag of the resource they change.
                IServerScanNode readme = Child(server, "readme.txt");
                server.Operations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
                    server.Context, ServerAccessSetup.ResourceOf(readme), readme.Data.MetaEtag, "readme.txt", server.ToTransferDir("readme 2"), ServerAccessSetup.Created, ServerAccessSetup.Modified);
                IServerScanNode plan = Child(server, "Shared", "plan.txt");
                server.Operations.RenameResourceIfNotChanged(server.Context, ServerAccessSetup.ResourceOf(plan), plan.Data.MetaEtag, "plan-final.txt");
                IServerScanNode budget = Child(server, "Shared", "budget.txt");
                server.Operations.MoveResourceIfNotChanged(server.Context, ServerAccessSetup.ResourceOf(budget), budget.Data.MetaEtag, Resource.Root);
                IServerScanNode notes = Child(server, "Shared", "notes.txt");
                server.Operations.MoveResourceToTrashIfNotChanged(server.Context, ServerAccessSetup.ResourceOf(notes), notes.Data.MetaEtag);
                IServerScanNode draft = Child(server, "draft.txt");
                // draft.txt was already edited locally above, so this server edit makes both sides
                // change the same file before the next sync.
                server.Operations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
                    server.Context, ServerAccessSetup.ResourceOf(draft), draft.Data.MetaEtag, "draft.txt", server.ToTransferDir("draft there"), ServerAccessSetup.Created, ServerAccessSetup.Modified);

                account.Start();
                account.Stop();
                string[] local = SyncedAccount.Tree(account.Settings.SyncFolderPath);
                // Both edits of draft.txt survive as two files whose names the test does not fix,
                // so it picks every entry starting with "draft" and compares only their contents.
                string[] drafts = local.Where(entry => entry.StartsWith("draft")).ToArray();
                Assert.Equal(new[] { "draft here", "draft there" }, drafts.Select(entry => entry.Split('=')[1]).OrderBy(content => content));
                Assert.Equal(
                    new[] { "Empty/", "Empty/q2.txt=q2", "Reports/", "Reports/q1-final.txt=q1", "Shared/", "Shared/plan-final.txt=plan", "budget.txt=budget", "readme.txt=readme 2", "todo.txt=todo 2" },
                    local.Except(drafts));
                // The expected list is re-sorted with ordinal order to match Tree's listing, since
                // the draft copies could sort anywhere among the local entries.
                Assert.Equal(new[] { "Archive/", "Archive/old.txt=old" }.Concat(local).OrderBy(entry => entry, System.StringComparer.Ordinal), SyncedAccount.Tree(server.RootFolder));

                // The local rename was done as a rename on the server, not as a new upload.
                Assert.Equal(q1Id, Child(server, "Reports", "q1-final.txt").Data.ResourceId);
                // Each Start ran a session and each Stop ended it, as the tray saw it.
                var runStates = account.RunStates;
                // The Where keeps the first state and each state that differs from the one before
                // it, so repeats collapse; for example, Starting, Started, Started, Stopping
                // becomes Starting, Started, Stopping.
                Assert.Equal(
                    new[] { RunState.Starting, RunState.Started, RunState.Stopping, RunState.Stopped, RunState.Starting, RunState.Started, RunState.Stopping, RunState.Stopped },
                    runStates.Where((state, i) => i == 0 || runStates[i - 1] != state).ToArray());
                Assert.Empty(account.Tracking.Errors);
            }
        }

        [Fact]
        public void TheWizardsAnalysisListsTheServersTopFolders_ThoseTheUserLeftOutUnchecked()
        {
            using (var account = new SyncedAccount())
            {
                ServerAccessSetup server = account.Server;
                server.Operations.CreateDirectoryIfMissing(server.Context, Resource.Root, "Shared");
                server.Operations.CreateDirectoryIfMissing(server.Context, Resource.Root, "Archive");
                server.UploadNew(Resource.Root, "readme.txt", "readme");
                account.Exclude("Archive");

                ProgramSettings settings = account.Settings;
                // The analysis gets the account's own settings, tracking and metadata store, so it
                // sees the exclusion made above.
                var analysis = new SelectiveSyncAnalysis(
                    settings, account.Tracking, new MetaDataStoreJson(settings.UserDataFolderPath), Registered.SessionManager(settings),
                    new ServerInspectorConfigurator(), StandIn.UserName, StandIn.Password, false);
                analysis.StartAnalysis();
                // StartAnalysis does not deliver the result by itself, so the test waits for the
                // Finished state before it reads SummaryRoot.
                Wait.For(() => analysis.State == SelectiveSyncAnalysisState.Finished);

                // Only folders appear in the expected list, so readme.txt does not show among the
                // root's children; Archive is unchecked because it was excluded. The entries are
                // sorted so the comparison does not depend on the order of the children.
                Assert.Equal(new[] { "Archive=False", "Shared=True" }, analysis.SummaryRoot.Children.Select(folder => folder.MappedName + "=" + folder.IsChecked).OrderBy(entry => entry));
            }
        }

        /// <summary>
        /// Resolves each name as a child of the node found for the previous one, starting at
        /// Resource.Root, and returns the last node. An empty path returns null because the loop
        /// never runs.
        /// </summary>
        private static IServerScanNode Child(ServerAccessSetup server, params string[] path)
        {
            Resource folder = Resource.Root;
            IServerScanNode node = null;
            foreach (string name in path)
            {
                node = server.Child(folder, name);
                folder = ServerAccessSetup.ResourceOf(node);
            }

            return node;
        }
    }
}
