/*
 * Exercises ServerOperations, the inspector and the share operations through ServerAccessSetup
 * against a running StandIn server. Results are checked through the API and also on the server's
 * disk below RootFolder. Most tests follow one pattern: read a resource's MetaEtag, run an "if not
 * changed" operation with it, then repeat with the now outdated etag or a made-up one and expect
 * PreconditionFailedSyncException. The last test maps server failures to the exception types the
 * sync engine reacts to and ends with a stopped server and an abort.
 */
namespace Tests.ServerAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using JalneTia.Communication.RestFs.Representations;
    using JalneTia.Communication.RestFs.Request;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using Newtonsoft.Json;
    using Tests.RestFs;
    using Xunit;

    public class ServerAccessTests
    {
        [Fact]
        public void AFolderIsReadAsAScanNode_UnchangedItComesBackAsNotModified()
        {
            using (var setup = new ServerAccessSetup())
            {
                // ResourceOf turns the scan node into the type and id that the operations take.
                Resource docs = ServerAccessSetup.ResourceOf(setup.CreateFolder("Docs"));
                UploadResult uploaded = setup.UploadNew(docs, "a.txt", "hello");

                // ROOT is scanned before b.txt exists, so this MetaEtag is the baseline for the
                // checks below.
                IServerScanNode root = setup.Inspector.InspectResource(setup.Context, Resource.Root);
                Assert.Equal("container", root.GetChildNode("Docs").Data.ResourceType);
                IServerScanData file = setup.Inspector.InspectResource(setup.Context, docs).GetChildNode("a.txt").Data;
                Assert.Equal("file", file.ResourceType);
                Assert.Equal(uploaded.ContentEtag, file.ContentEtag);
                // 5 is the byte length of "hello".
                Assert.Equal(5, file.Size);
                Assert.Equal(ServerAccessSetup.Created, file.CreatedTime);
                Assert.Equal(ServerAccessSetup.Modified, file.LastModifiedTime);

                // Passing the current MetaEtag makes the scan of an unchanged folder throw
                // NotModifiedSyncException instead of returning a node.
                Assert.Throws<NotModifiedSyncException>(() => setup.Inspector.InspectResource(setup.Context, Resource.Root, root.Data.MetaEtag));
                // A new file inside Docs also changes ROOT's MetaEtag, so the same request now
                // returns a node.
                setup.UploadNew(docs, "b.txt", "more");
                IServerScanNode changed = setup.Inspector.InspectResource(setup.Context, Resource.Root, root.Data.MetaEtag);
                Assert.NotEqual(root.Data.MetaEtag, changed.Data.MetaEtag);

                // With 1000 children more, the folder is listed in two pages.
                var many = new ChildrenPostRestFsRequest { ResourceId = docs.Id };
                // Creates folders f0 to f999 inside Docs in one children POST; the body is the
                // serialized ResourceList.
                many.ResourceList.AddRange(Enumerable.Range(0, 1000).Select(i => new ResourceDataForPost { Path = "f" + i, ResourceType = "container" }));
                many.Body = JsonConvert.SerializeObject(many.ResourceList);
                setup.RestFs.FsResourceChildren.Post<Dictionary<string, UploadResponseEntry>>(many, CancellationToken.None);
                // 1002 counts a.txt, b.txt and the 1000 folders, so the count only matches if the
                // inspector reads past the first page.
                Assert.Equal(1002, setup.Inspector.InspectResource(setup.Context, docs).ChildNodesCount);
            }
        }

        [Fact]
        public void AFolderIsCreatedOnce_ASlashInItsNameIsRefusedBeforeTheRequest()
        {
            using (var setup = new ServerAccessSetup())
            {
                Resource docs = ServerAccessSetup.ResourceOf(setup.CreateFolder("Docs"));
                // A folder created inside Docs appears on the server's disk as
                // RootFolder/Docs/Sub.
                setup.Operations.CreateDirectoryIfMissing(setup.Context, docs, "Sub");
                Assert.True(Directory.Exists(Path.Combine(setup.RootFolder, "Docs", "Sub")));

                // A name that already exists is refused, not treated as already done.
                Assert.Throws<PreconditionFailedSyncException>(() => setup.Operations.CreateDirectoryIfMissing(setup.Context, Resource.Root, "Docs"));
                // The slash is rejected as an ArgumentException, not as a server error.
                Assert.Throws<ArgumentException>(() => setup.Operations.CreateDirectoryIfMissing(setup.Context, Resource.Root, "a/b"));
            }
        }

        [Fact]
        public void AFileIsUploadedAndOverwritten_AStaleEtagIsAPreconditionFailure()
        {
            using (var setup = new ServerAccessSetup())
            {
                UploadResult uploaded = setup.UploadNew(Resource.Root, "a.txt", "hello");
                string onDisk = Path.Combine(setup.RootFolder, "a.txt");
                // The content is read from the server's own disk, not through the API.
                Assert.Equal("hello", File.ReadAllText(onDisk));
                Assert.Equal(FileHttpClientProgress.TransferState.Succeeded, setup.Listener.Progress.Last().State);
                // No copy is left in the transfer folder after the upload.
                Assert.Empty(Directory.GetFiles(Path.Combine(setup.StandIn.Folder, "transfer")));

                IServerScanData file = setup.Child(Resource.Root, "a.txt").Data;
                var resource = new Resource(ResourceType.File, file.ResourceId);
                // The overwrite uses the MetaEtag just read. It yields a new ContentEtag, and a
                // fresh scan reports the same value.
                UploadResult overwritten = setup.Operations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
                    setup.Context, resource, file.MetaEtag, "a.txt", setup.ToTransferDir("changed"), ServerAccessSetup.Created, ServerAccessSetup.Modified);
                Assert.Equal("changed", File.ReadAllText(onDisk));
                Assert.NotEqual(uploaded.ContentEtag, overwritten.ContentEtag);
                Assert.Equal(overwritten.ContentEtag, setup.Child(Resource.Root, "a.txt").Data.ContentEtag);

                // The overwrite has made file.MetaEtag stale, so the same call is refused and the
                // disk still holds "changed".
                Assert.Throws<PreconditionFailedSyncException>(() => setup.Operations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
                    setup.Context, resource, file.MetaEtag, "a.txt", setup.ToTransferDir("stale"), ServerAccessSetup.Created, ServerAccessSetup.Modified));
                Assert.Equal("changed", File.ReadAllText(onDisk));
            }
        }

        [Fact]
        public void AFileIsDownloadedIntoTheDownloadArea_OnlyWhileUnchanged()
        {
            using (var setup = new ServerAccessSetup())
            {
                UploadResult uploaded = setup.UploadNew(Resource.Root, "a.txt", "hello");
                IServerScanData file = setup.Child(Resource.Root, "a.txt").Data;
                var resource = new Resource(ResourceType.File, file.ResourceId);

                // The download is kept under its ContentEtag, and GetFileItem with that etag finds
                // the data path.
                setup.Operations.DownloadFileToDownloadAreaIfSourceFileNotChanged(setup.Context, "a.txt", resource, file.MetaEtag, uploaded.ContentEtag);
                Assert.Equal("hello", File.ReadAllText(setup.DownloadArea.GetFileItem(uploaded.ContentEtag).GetDataPath()));

                // A wrong MetaEtag is a precondition failure, while a ContentEtag that doesn't
                // match is a SessionStopServerProtocolException.
                Assert.Throws<PreconditionFailedSyncException>(() =>
                    setup.Operations.DownloadFileToDownloadAreaIfSourceFileNotChanged(setup.Context, "a.txt", resource, "stale", uploaded.ContentEtag));
                Assert.Throws<SessionStopServerProtocolException>(() =>
                    setup.Operations.DownloadFileToDownloadAreaIfSourceFileNotChanged(setup.Context, "a.txt", resource, file.MetaEtag, "other"));

                // A download link from before an overwrite no longer serves the file.
                string staleLink = setup.Inspector.InspectFileResourceForDownloadData(setup.Context, resource).Data.DownloadUri;
                // file.MetaEtag is still current here, because nothing has changed a.txt since it
                // was read.
                setup.Operations.UploadFileFromTransferAreaIfDestinationFileNotChanged(
                    setup.Context, resource, file.MetaEtag, "a.txt", setup.ToTransferDir("changed"), ServerAccessSetup.Created, ServerAccessSetup.Modified);
                // Calling FileHttpClient directly skips ServerOperations, so the raw
                // CustomHttpClientException with 404 surfaces and the listener records Failed.
                var gone = Assert.Throws<CustomHttpClientException>(() => setup.FileHttpClient.DownloadFile("a.txt", Path.Combine(setup.StandIn.Folder, "stale.txt"), staleLink, CancellationToken.None));
                Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
                Assert.Equal(FileHttpClientProgress.TransferState.Failed, setup.Listener.Progress.Last().State);
            }
        }

        [Fact]
        public void AFileIsRenamed_AutoRenameSkipsTakenNames()
        {
            using (var setup = new ServerAccessSetup())
            {
                setup.UploadNew(Resource.Root, "a.txt", "a");
                // Takes "a (1).txt", so the auto-rename below has to move on to the next number.
                setup.UploadNew(Resource.Root, "a (1).txt", "taken");
                setup.UploadNew(Resource.Root, "b.txt", "b");
                IServerScanData a = setup.Child(Resource.Root, "a.txt").Data;
                setup.Operations.RenameResourceIfNotChanged(setup.Context, new Resource(ResourceType.File, a.ResourceId), a.MetaEtag, "c.txt");
                Assert.Equal("a", File.ReadAllText(Path.Combine(setup.RootFolder, "c.txt")));
                Assert.False(File.Exists(Path.Combine(setup.RootFolder, "a.txt")));
                // The rename changed the MetaEtag, so renaming again with the old one fails.
                Assert.Throws<PreconditionFailedSyncException>(() =>
                    setup.Operations.RenameResourceIfNotChanged(setup.Context, new Resource(ResourceType.File, a.ResourceId), a.MetaEtag, "d.txt"));

                IServerScanData b = setup.Child(Resource.Root, "b.txt").Data;
                // a.txt is free again after the rename to c.txt, yet the result is "a (2).txt":
                // the new name is numbered, and "a (1).txt" is taken.
                setup.Operations.AutoRenameFileIfNotChanged(setup.Context, new Resource(ResourceType.File, b.ResourceId), b.MetaEtag, "a.txt", new string[0], 255);
                Assert.Equal("b", File.ReadAllText(Path.Combine(setup.RootFolder, "a (2).txt")));
            }
        }

        [Fact]
        public void AFileIsMovedAndAFolderTrashed_OnlyWhileUnchanged()
        {
            using (var setup = new ServerAccessSetup())
            {
                IServerScanData docs = setup.CreateFolder("Docs").Data;
                setup.UploadNew(Resource.Root, "a.txt", "a");
                IServerScanData a = setup.Child(Resource.Root, "a.txt").Data;
                var file = new Resource(ResourceType.File, a.ResourceId);
                var folder = new Resource(ResourceType.Container, docs.ResourceId);

                // A made-up etag is refused and the file stays where it is.
                Assert.Throws<PreconditionFailedSyncException>(() => setup.Operations.MoveResourceIfNotChanged(setup.Context, file, "stale", folder));
                setup.Operations.MoveResourceIfNotChanged(setup.Context, file, a.MetaEtag, folder);
                Assert.Equal("a", File.ReadAllText(Path.Combine(setup.RootFolder, "Docs", "a.txt")));
                Assert.False(File.Exists(Path.Combine(setup.RootFolder, "a.txt")));

                // Moving a.txt into Docs changed Docs' MetaEtag, so docs.MetaEtag is now stale and
                // the current one is read again.
                string docsEtag = setup.Child(Resource.Root, "Docs").Data.MetaEtag;
                Assert.Throws<PreconditionFailedSyncException>(() => setup.Operations.MoveResourceToTrashIfNotChanged(setup.Context, folder, docs.MetaEtag));
                setup.Operations.MoveResourceToTrashIfNotChanged(setup.Context, folder, docsEtag);
                Assert.False(Directory.Exists(Path.Combine(setup.RootFolder, "Docs")));
                // Trashing keeps the content: Docs with its child moves to a TRASH folder beside
                // ROOT on the server's disk.
                Assert.True(File.Exists(Path.Combine(setup.RootFolder, "..", "TRASH", "Docs", "a.txt")));
            }
        }

        [Fact]
        public void AFolderIsSharedAsALink_ReadAndRemoved()
        {
            using (var setup = new ServerAccessSetup())
            {
                Resource docs = ServerAccessSetup.ResourceOf(setup.CreateFolder("Docs"));
                Assert.False(setup.Shares.IsResourceShared(setup.Context, docs));

                string link = setup.Shares.ShareResource(setup.Context, docs, "Docs");
                // The token is the link's last path segment before the query string.
                string token = link.Substring(0, link.IndexOf('?')).Split('/').Last();
                // The link is RestFsShareUriFormat filled in with the token and the user name.
                Assert.Equal(string.Format(setup.StandIn.Settings.RestFsShareUriFormat, token, StandIn.UserName), link);
                // Sharing an already shared folder returns the same link.
                Assert.Equal(link, setup.Shares.ShareResource(setup.Context, docs, "Docs"));
                Assert.Equal(link, setup.Shares.GetShareUri(setup.Context, docs));

                setup.Shares.RemoveResourceShare(setup.Context, docs);
                Assert.False(setup.Shares.IsResourceShared(setup.Context, docs));
                // Once the share is removed, GetShareUri returns an empty string rather than
                // throwing.
                Assert.Equal(string.Empty, setup.Shares.GetShareUri(setup.Context, docs));
                Assert.Throws<InvalidOperationException>(() => setup.Shares.ShareResource(setup.Context, new Resource(ResourceType.File, "1"), "a.txt"));
            }
        }

        [Fact]
        public void ServerFailuresBecomeTheSyncExceptionsTheEngineReactsTo_AnAbortComesFirst()
        {
            using (var setup = new ServerAccessSetup())
            {
                // An id the server does not know maps to OperationRestartNotFoundException.
                Assert.Throws<OperationRestartNotFoundException>(() => setup.Inspector.InspectResource(setup.Context, new Resource(ResourceType.Container, "404")));
                // Content one byte over the account's Quota is refused as
                // SessionStopStorageCapacityServerException.
                Assert.Throws<SessionStopStorageCapacityServerException>(() => setup.UploadNew(Resource.Root, "big.txt", new string('x', (int)StandIn.Quota + 1)));
                setup.Operations.CreateDirectoryIfMissing(setup.Context, Resource.Root, "Docs");
                // Uploading a file under the name of the existing folder Docs is a precondition
                // failure.
                Assert.Throws<PreconditionFailedSyncException>(() => setup.UploadNew(Resource.Root, "Docs", "a"));
                // A session id the server never issued is reported as expired, which restarts the
                // session.
                Assert.Throws<SessionRestartSessionExpiredException>(() => setup.ConnectInspector("expired").InspectResource(setup.Context, Resource.Root));

                // With the server stopped the request cannot connect, which maps to
                // SessionRestartNoInternetException.
                setup.StandIn.Server.Dispose();
                Assert.Throws<SessionRestartNoInternetException>(() => setup.Inspector.InspectResource(setup.Context, Resource.Root));
                // With the server still down, AbortRequestedException is thrown instead, so the
                // abort is checked before the connection fails.
                setup.AbortForwarder.Abort();
                Assert.Throws<AbortRequestedException>(() => setup.Inspector.InspectResource(setup.Context, Resource.Root));
            }
        }
    }
}
