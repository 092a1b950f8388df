/*
 * Tests the RestFs session manager and the client's traffic control against a fresh StandIn server
 * per test. One test checks that unchanged credentials keep giving the same session id and that a
 * wrong password is refused. The other times requests while the server's MaxRequestsPerSecond is
 * lowered and raised.
 */
namespace Tests.RestFs
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.Representations;
    using JalneTia.Communication.RestFs.Request;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using Xunit;

    public class RestFsClientTests
    {
        [Fact]
        public void ASessionIsReusedWhileTheCredentialsStay_AWrongPasswordIsRefused()
        {
            // Dispose stops the server and deletes the test's temp folder, so each test starts
            // with an account that has nothing in it.
            using (var standIn = new StandIn())
            {
                var sessionManager = Registered.SessionManager(standIn.Settings);
                string sessionId = sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password);
                Assert.False(string.IsNullOrEmpty(sessionId));
                // A second sign-in with unchanged credentials returns the id from the first call
                // instead of a different one.
                Assert.Equal(sessionId, sessionManager.GetNewSessionId(StandIn.UserName, StandIn.Password));
                Assert.Throws<SessionAuthorizationException>(() => sessionManager.GetNewSessionId(StandIn.UserName, "wrong"));
                // The check is repeated, so a second wrong attempt is refused as well.
                Assert.Throws<SessionAuthorizationException>(() => sessionManager.GetNewSessionId(StandIn.UserName, "wrong"));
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

                // With a limit of 0 the first request only receives the server's hint, so nothing
                // is tracked yet. The next request waits before it is sent: at least 150 ms is
                // asserted, below the 200 ms base interval in the settings. That request tracks
                // exactly one warning event.
                standIn.Server.MaxRequestsPerSecond = 0;
                timedRequest();
                Assert.Empty(tracking.Events);
                Assert.True(timedRequest() >= 150);
                Assert.StartsWith("event.tc.warning?ns_type=hidden&interval=", Assert.Single(tracking.Events));

                // After the limit is raised, the two further requests add a single event between
                // them, for two in total.
                standIn.Server.MaxRequestsPerSecond = 100;
                timedRequest();
                timedRequest();
                Assert.Equal(2, tracking.Events.Count);
            }
        }
    }
}
