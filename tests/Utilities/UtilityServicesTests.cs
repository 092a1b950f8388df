/*
 * Checks that a cancelled token interrupts TimeProvider.SleepMilliseconds with an
 * OperationCanceledException, here after 100 ms of a 60-second sleep.
 */
using System;
using System.Threading;
using JalneTia.PcSync.Logic.Utilities.Time;
using Xunit;

namespace Tests.Utilities
{
    public class UtilityServicesTests
    {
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
