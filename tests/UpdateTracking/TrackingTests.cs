using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CloudServer;
using SharedCode;
using SharedCode.Interfaces;
using Tests.RestFs;
using UsageInfo;
using Xunit;

namespace Tests.UpdateTracking
{
    /// <summary>
    /// Usage tracking against the stand-in tracking server, registered as App.xaml.cs (SmartDriveSync)
    /// registers it (TrackingSender, Tracking with a 60-minute error interval, TrackingService),
    /// with SmartDriveSync's settings and user configuration handed in through the SharedCode interfaces.
    /// </summary>
    public class TrackingTests
    {
        private static IList<TrackedRequest> Run(Action<TrackingService> track)
        {
            using (var standIn = new StandIn())
            {
                var branding = new BrandingContainer().GetActiveBranding();
                var tracking = new Tracking(branding, new TrackingSender(standIn.Settings), standIn.Settings, standIn.Settings, 60);
                tracking.StartTracking();
                var service = new TrackingService(new UserSettings { UserName = "Alice", HashedUasAccountId = "h1d" }, tracking);
                track(service);
                service.Exit();

                IList<TrackedRequest> requests = standIn.Server.TrackedRequests;
                Assert.All(requests, request => Assert.Equal("SmartDriveSync/1.8.0.0", request.UserAgent));
                Assert.All(requests, request => Assert.StartsWith("/track/s?pcst.", request.PathAndQuery));
                return requests;
            }
        }

        private static string Sha1(string text)
        {
            return string.Concat(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// An event for the signed-in user goes out as one GET: the section, version, OS, labels,
        /// the user's hashed address (the name with the brand's suffix, lower case), the brand
        /// and the hashed account id.
        /// </summary>
        [Fact]
        public void EventArrivesWithTheComposedQuery()
        {
            var request = Assert.Single(Run(service => service.TrackEvent("event.startup", "ns_type=hidden&shellextensionversion=1.0.0.1")));

            var query = request.Query.Where(pair => pair.Key != "wa_mts").Select(pair => pair.Key + "=" + pair.Value);
            Assert.Equal(new[]
                {
                    "pcst.event.startup=", "pcst_version=1.8.0.0", "pcst_os=" + Environment.OSVersion.VersionString,
                    "ns_type=hidden", "shellextensionversion=1.0.0.1", "wa_id=pcst", "wa_uas=" + Sha1("alice@example.com"),
                    "wa_rec=e", "wa_brand=renvenor", "hid=h1d",
                }, query);
            Assert.True(long.Parse(request.Query.Single(pair => pair.Key == "wa_mts").Value) > 0);
        }

        /// <summary>
        /// Errors are counted per name and reported at exit, one GET per name with its count and
        /// the minutes collected, under a random user id.
        /// </summary>
        [Fact]
        public void ErrorCountsAreReportedAtExit()
        {
            var requests = Run(service =>
                {
                    service.TrackError("appdata.cantwrite");
                    service.TrackError("setup.missingadminrights");
                    service.TrackError("appdata.cantwrite");
                });

            var reports = requests.Select(request => request.Query.ToDictionary(pair => pair.Key, pair => pair.Value))
                .OrderBy(query => query.Keys.First()).ToList();
            Assert.Equal(2, reports.Count);
            Assert.True(reports[0].ContainsKey("pcst.event.error.appdata.cantwrite"));
            Assert.Equal("2", reports[0]["count"]);
            Assert.True(reports[1].ContainsKey("pcst.event.error.setup.missingadminrights"));
            Assert.Equal("1", reports[1]["count"]);
            Assert.All(reports, query => Assert.Equal("0", query["intervalminutes"]));
            Assert.All(reports, query => Assert.Equal("r", query["wa_rec"]));
            Assert.NotEqual(reports[0]["wa_uas"], reports[1]["wa_uas"]);
        }
    }
}
