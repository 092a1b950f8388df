namespace Tests.RestFs
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.Helper;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.Representations;
    using JalneTia.Communication.RestFs.Request;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.FileSystem;
    using JalneTia.PcSync.Logic.Utilities.Json;
    using Newtonsoft.Json.Linq;
    using Xunit;

    public class RestFsClientTests
    {
        private const string ListQuery = "offset=0";

        [Fact]
        public void SignInGivesASessionAndThePersonalAgentContext_AWrongPasswordIsRefused()
        {
            using (var standIn = new StandIn())
            {
                var sessionManager = new SessionManager(standIn.Settings.UasUrl, "sync");
                string sessionId = sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password);
                Assert.False(string.IsNullOrEmpty(sessionId));
                Assert.Equal(sessionId, sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password));
                Assert.Throws<SessionAuthorizationException>(() => sessionManager.GetNewSessionId(StandIn.UserName, "wrong"));

                var pacs = new PersonalAgentContextService(standIn.Settings.UasUrl, "pacs", "Agent/1.0", "App/1.0");
                JObject context = JObject.Parse(pacs.GetServiceContext(StandIn.UserName, StandIn.Password));
                Assert.StartsWith(standIn.Server.BaseUri + "/account/", (string)context["MobSI"]["UserData"]["accountId"]);
                Assert.Equal(string.Empty, pacs.GetServiceContext(StandIn.UserName, "wrong"));
            }
        }

        [Fact]
        public void QuotaIsRead_TheStorageIsCreatedAfterNotFound()
        {
            using (var standIn = new StandIn())
            {
                IRestFs restFs = standIn.Connect(standIn.SignIn());
                var notFound = Assert.Throws<CustomHttpClientException>(() => restFs.FsUserInfo.Get<UserInfoWrapper>(new RestFsRequest(), CancellationToken.None));
                Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);

                RestFsResponse<UserInfoWrapper> created = restFs.FsUserInfo.Post<UserInfoWrapper>(new RestFsRequest { Body = "{}" }, CancellationToken.None);
                Assert.Equal(StandIn.Quota, created.ContentData.Quotas.ContentSize.Max);

                UserInfoWrapper userInfo = restFs.FsUserInfo.Get<UserInfoWrapper>(new RestFsRequest(), CancellationToken.None).ContentData;
                Assert.Equal(0UL, userInfo.Quotas.ContentSize.Current);
                Assert.Equal(StandIn.Quota, userInfo.Quotas.ContentSize.Max);
                Assert.True(userInfo.Limits.FileSize > 0);
            }
        }

        [Fact]
        public void FolderIsListedInPages_NotModifiedUntilSomethingBelowChanges()
        {
            using (var standIn = new StandIn())
            {
                IRestFs restFs = standIn.ConnectWithStorage();
                string docsId = UriHelper.ExtractIdFromResourceUri(StandIn.CreateChild(restFs, "ROOT", "Docs", "container").Headers.Location);
                StandIn.CreateChild(restFs, docsId, "a.txt", "file");

                ResourceDataWrapper root = StandIn.Get(restFs, "ROOT", null, ListQuery, "length=1000", "option=win32props");
                ResourceDataWrapper docs = Assert.Single(root.UiFs.Children);
                Assert.Equal("Docs", docs.UiFs.Name);
                Assert.Equal("container", docs.UiFs.ResourceType);
                Assert.Equal(docsId, UriHelper.ExtractIdFromResourceUri(docs.UiFs.ResourceUri));
                Assert.True(docs.UiWin32.CreationMillis > 0);

                var notModified = Assert.Throws<CustomHttpClientException>(() => StandIn.Get(restFs, "ROOT", root.UiFs.MetaEtag, ListQuery));
                Assert.Equal(HttpStatusCode.NotModified, notModified.StatusCode);

                StandIn.CreateChild(restFs, docsId, "b.txt", "file");
                Assert.NotEqual(root.UiFs.MetaEtag, StandIn.Get(restFs, "ROOT", root.UiFs.MetaEtag, ListQuery).UiFs.MetaEtag);

                ResourceDataWrapper secondPage = StandIn.Get(restFs, docsId, null, "offset=1", "length=1");
                Assert.Equal("b.txt", Assert.Single(secondPage.UiFs.Children).UiFs.Name);
            }
        }

        [Fact]
        public void FileIsUploadedAndDownloaded_OverwrittenOnlyWithItsCurrentEtag()
        {
            using (var standIn = new StandIn())
            {
                IRestFs restFs = standIn.ConnectWithStorage();
                var listener = new RecordingListener();
                var files = new FileHttpClient(restFs.Context, new FileCdashComputer(), new RestFsResponseParser(new JsonService()), listener);
                string localPath = Path.Combine(standIn.Folder, "local.bin");
                byte[] content = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(localPath, content);

                UploadResponseEntry created = StandIn.CreateChild(restFs, "ROOT", "a.bin", "file");
                UploadResult uploaded = files.UploadFile("a.bin", localPath, created.Entity.UploadUri, CancellationToken.None);
                Assert.Equal(FileHttpClientProgress.TransferState.Succeeded, listener.Progress.Last().State);
                Assert.Equal((ulong)content.Length, listener.Progress.Last().TransmittedBytes);

                string id = UriHelper.ExtractIdFromResourceUri(created.Headers.Location);
                ResourceDataWrapper file = StandIn.Get(restFs, id, null, ListQuery, "option=download");
                Assert.Equal(uploaded.ContentEtag, file.UiFs.ContentETag);
                Assert.Equal(content.Length, file.UiFs.Size);
                string downloadPath = Path.Combine(standIn.Folder, "downloaded.bin");
                files.DownloadFile("a.bin", downloadPath, file.UiLink.DownloadUri, CancellationToken.None);
                Assert.Equal(content, File.ReadAllBytes(downloadPath));

                var stale = new RestFsRequest { ResourceId = id, IfMatchHeader = "\"stale\"" };
                var refused = Assert.Throws<CustomHttpClientException>(() => restFs.FsResource.Post<OverwriteResponse>(stale, CancellationToken.None));
                Assert.Equal(HttpStatusCode.PreconditionFailed, refused.StatusCode);

                var current = new RestFsRequest { ResourceId = id, IfMatchHeader = "\"" + file.UiFs.MetaEtag + "\"" };
                string uploadUri = restFs.FsResource.Post<OverwriteResponse>(current, CancellationToken.None).ContentData.UploadUri;
                File.WriteAllText(localPath, "new content");
                Assert.NotEqual(uploaded.ContentEtag, files.UploadFile("a.bin", localPath, uploadUri, CancellationToken.None).ContentEtag);

                var gone = Assert.Throws<CustomHttpClientException>(() => files.DownloadFile("a.bin", downloadPath, file.UiLink.DownloadUri, CancellationToken.None));
                Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
                Assert.Equal(FileHttpClientProgress.TransferState.Failed, listener.Progress.Last().State);
            }
        }

        [Fact]
        public void TheServersHintDelaysTheNextRequestsUntilItIsGone()
        {
            using (var standIn = new StandIn())
            {
                var tracking = new RecordingTracking();
                IRestFs restFs = standIn.Connect(standIn.SignIn(), tracking);
                Func<long> timedRequest = () =>
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    restFs.FsUserInfo.Post<UserInfoWrapper>(new RestFsRequest { Body = "{}" }, CancellationToken.None);
                    return watch.ElapsedMilliseconds;
                };

                standIn.Server.MaxRequestsPerSecond = 0;
                timedRequest();
                Assert.Empty(tracking.Events);
                Assert.True(timedRequest() >= 150);
                Assert.StartsWith("event.tc.warning?ns_type=hidden&interval=", Assert.Single(tracking.Events));

                standIn.Server.MaxRequestsPerSecond = 100;
                timedRequest();
                timedRequest();
                Assert.Equal(2, tracking.Events.Count);
            }
        }

        [Fact]
        public void AnExpiredSessionAndAnUnreachableServerGiveTheExceptionsTheSyncMaps()
        {
            using (var standIn = new StandIn())
            {
                IRestFs expired = standIn.Connect(standIn.Context(standIn.Server.BaseUri, "expired"));
                var unauthorized = Assert.Throws<CustomHttpClientException>(() => expired.FsUserInfo.Get<UserInfoWrapper>(new RestFsRequest(), CancellationToken.None));
                Assert.Equal(HttpStatusCode.Unauthorized, unauthorized.StatusCode);

                IRestFs unreachable = standIn.Connect(standIn.Context("http://127.0.0.1:1", "session"));
                Assert.Throws<HttpTemporaryProblemException>(() => unreachable.FsUserInfo.Get<UserInfoWrapper>(new RestFsRequest(), CancellationToken.None));
            }
        }
    }
}
