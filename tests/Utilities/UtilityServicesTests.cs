using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalneTia.PcSync.Logic.Utilities.Json;
using JalneTia.PcSync.Logic.Utilities.Processes;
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
        public async Task FileLockIsHeldUntilReleasedAndNeedsTheFolder()
        {
            var path = Path.Combine(this.folder, "Config.json");
            using (var first = new FileLocker(path))
            using (var second = new FileLocker(path))
            {
                Assert.True(first.Acquire());
                var waiting = Task.Run(() => second.Acquire());
                Assert.NotSame(waiting, await Task.WhenAny(waiting, Task.Delay(300)));

                first.Release();
                Assert.True(await waiting);
            }

            Assert.False(File.Exists(path + ".lock"));
            Assert.False(new FileLocker(Path.Combine(this.folder, "missing", "Config.json")).Acquire());
        }

        [Fact]
        public void AMissingOrInvalidJsonFileReadsAsNull()
        {
            var path = Path.Combine(this.folder, "Config.json");
            Assert.Null(new JsonService().ParseJsonFile<ConfigData>(path));
            File.WriteAllText(path, "{ not json");
            Assert.Null(new JsonService().ParseJsonFile<ConfigData>(path));
        }

        [Fact]
        public void CancelledSleepThrows()
        {
            using (var cancellation = new CancellationTokenSource(100))
            {
                Assert.ThrowsAny<OperationCanceledException>(() => new TimeProvider().SleepMilliseconds(60000, cancellation.Token));
            }
        }
    }
}
