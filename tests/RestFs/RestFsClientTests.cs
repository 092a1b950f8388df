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
    using Xunit;

    public class RestFsClientTests
    {
        [Fact]
        public void ASessionIsReusedWhileTheCredentialsStay_AWrongPasswordIsRefused()
        {
            using (var standIn = new StandIn())
            {
                var sessionManager = new SessionManager(standIn.Settings.UasUrl, "sync");
                string sessionId = sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password);
                Assert.False(string.IsNullOrEmpty(sessionId));
                Assert.Equal(sessionId, sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password));
                Assert.Throws<SessionAuthorizationException>(() => sessionManager.GetNewSessionId(StandIn.UserName, "wrong"));
            }
        }

        [Fact]
        public void ABinaryFileIsUploadedAndDownloaded_ADownloadAddressGoesStaleWithAnOverwrite()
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
                ResourceDataWrapper file = StandIn.Get(restFs, id, null, "offset=0", "option=download");
                Assert.Equal(uploaded.ContentEtag, file.UiFs.ContentETag);
                Assert.Equal(content.Length, file.UiFs.Size);
                string downloadPath = Path.Combine(standIn.Folder, "downloaded.bin");
                files.DownloadFile("a.bin", downloadPath, file.UiLink.DownloadUri, CancellationToken.None);
                Assert.Equal(content, File.ReadAllBytes(downloadPath));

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

    }
}
