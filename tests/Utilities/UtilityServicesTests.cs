using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Json;
using JalneTia.PcSync.Logic.Utilities.Processes;
using JalneTia.PcSync.Logic.Utilities.Registry;
using JalneTia.PcSync.Logic.Utilities.Setup;
using JalneTia.PcSync.Logic.Utilities.Time;
using Xunit;

namespace Tests.Utilities
{
    public class UtilityServicesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UtilityServicesTests_" + Guid.NewGuid().ToString("N"));

        public UtilityServicesTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ContentHashAndMd5OfAKnownInput()
        {
            var path = Path.Combine(this.folder, "abc.txt");
            File.WriteAllText(path, "abc");

            var cdash = new FileCdashComputer().ComputeCdash(path, CancellationToken.None);
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", cdash.ConvertToHex());
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", new FileMd5Computer().ComputeToHex(path, CancellationToken.None));
        }

        [Fact]
        public void FileLockIsHeldUntilReleasedAndNeedsTheFolder()
        {
            var path = Path.Combine(this.folder, "Config.json");
            using (var first = new FileLocker(path))
            using (var second = new FileLocker(path))
            {
                Assert.True(first.Acquire());
                var waiting = Task.Run(() => second.Acquire());
                Assert.False(waiting.Wait(300));

                first.Release();
                Assert.True(waiting.Result);
            }

            Assert.False(File.Exists(path + ".lock"));
            Assert.False(new FileLocker(Path.Combine(this.folder, "missing", "Config.json")).Acquire());
        }

        [Fact]
        public void JsonFilesRoundTripAndInvalidInputReadsAsNull()
        {
            var json = new JsonService();
            var path = Path.Combine(this.folder, "Config.json");
            var config = new ConfigData();
            config.InstalledProducts.Add(new InstalledProduct { User = "u", ProductName = "p", ProductVersion = "1.0" });

            Assert.True(json.CreateJsonFile(path, config));
            Assert.Equal("p", json.ParseJsonFile<ConfigData>(path).InstalledProducts[0].ProductName);
            Assert.Null(json.ParseJsonFile<ConfigData>(path + ".missing"));
            Assert.Null(json.ParseJson<ConfigData>("{ not json"));
            Assert.Equal("[{\"ProductName\":\"p\"}]", json.CreateJson(new[] { new InstalledProduct { ProductName = "p" } }, false, true));
        }

        [Fact]
        public void RegistryValuesReadWithTheirDefaults()
        {
            var registry = new RegistryService();
            var key = @"HKEY_CURRENT_USER\Software\UtilityServicesTests_" + Guid.NewGuid().ToString("N");
            try
            {
                registry.SetStringValue(key, "text", "1");
                registry.SetBoolValue(key, "flag", true);

                Assert.Equal("1", registry.GetStringValue(key, "text"));
                Assert.Null(registry.GetStringValue(key + @"\missing", string.Empty));
                Assert.Equal("default", registry.GetStringValue(key, "missing", "default"));
                Assert.True(registry.GetBoolValue(key, "flag"));
                Assert.Equal(7, registry.GetIntValue(key, "text", 7));
            }
            finally
            {
                registry.DeleteSubKeyTree(key);
            }

            Assert.False(registry.SubKeyExists(key));
        }

        [Fact]
        public void DownloadSendsTheUserAgentAndFailsOnAnErrorStatus()
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var serving = Task.Run(() =>
                {
                    for (var i = 0; i < 3; i++)
                    {
                        var context = listener.GetContext();
                        var body = Encoding.UTF8.GetBytes("agent: " + context.Request.UserAgent);
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                var downloader = new FileDownloader("TestAgent/1.0");
                var baseUri = "http://127.0.0.1:" + port + "/";
                var localPath = Path.Combine(this.folder, "update.exe");

                Assert.Equal("agent: TestAgent/1.0", downloader.DownloadToString(baseUri + "update.json", Encoding.UTF8, CancellationToken.None));
                downloader.DownloadToLocalFile(baseUri + "update.exe", localPath, CancellationToken.None);
                Assert.Equal("agent: TestAgent/1.0", File.ReadAllText(localPath));
                Assert.Throws<WebException>(() => downloader.DownloadToString(baseUri + "missing", Encoding.UTF8, CancellationToken.None));
                Assert.True(serving.Wait(5000));
            }
        }

        [Fact]
        public void CancelledSleepThrows()
        {
            using (var cancellation = new CancellationTokenSource(100))
            {
                Assert.ThrowsAny<OperationCanceledException>(() => new TimeProvider().SleepMilliseconds(60000, cancellation.Token));
            }
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
