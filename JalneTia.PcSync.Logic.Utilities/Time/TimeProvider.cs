/*
 * Provides the clock and thread sleeps behind ITimeProvider, including cancellable and randomised
 * delays that block the calling thread until the delay ends or the token is cancelled.
 */
namespace JalneTia.PcSync.Logic.Utilities.Time
{
    using System;
    using System.Threading;

    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

    public class TimeProvider : ITimeProvider
    {
        private readonly Random random;

        public TimeProvider()
        {
            this.random = new Random();
        }

        public DateTime Now
        {
            get
            {
                return DateTime.Now;
            }
        }

        public void SleepSeconds(int seconds)
        {
            // Seconds are converted by multiplying by 1000, so 3 gives 3000 ms.
            Thread.Sleep(seconds * 1000);
        }

        public void SleepMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public void SleepMilliseconds(int milliseconds, CancellationToken cancellationToken)
        {
            if (milliseconds < 0)
            {
                throw new ArgumentException("value must not be negative", "milliseconds");
            }

            // Zero returns without starting a delay task.
            if (milliseconds == 0)
            {
                return;
            }

            DelayWithCancellation(milliseconds, cancellationToken);
        }

        public void SleepRandomMilliseconds(
                int minMilliseconds,
                int maxMilliseconds,
                CancellationToken cancellationToken)
        {
            if (minMilliseconds < 0)
            {
                throw new ArgumentException("value must not be negative", "minMilliseconds");
            }

            if (minMilliseconds > maxMilliseconds)
            {
                throw new ArgumentException("value must not be lower than minMilliseconds", "maxMilliseconds");
            }

            // Equal bounds delay exactly that amount, and bounds of 0 and 0 return at once.
            if (minMilliseconds == maxMilliseconds)
            {
                if (minMilliseconds == 0)
                {
                    return;
                }

                DelayWithCancellation(minMilliseconds, cancellationToken);
                return;
            }

            // The upper bound is exclusive, so bounds of 100 and 200 give a delay between 100 and
            // 199 ms.
            DelayWithCancellation(this.random.Next(minMilliseconds, maxMilliseconds), cancellationToken);
        }

        private static void DelayWithCancellation(int milliseconds, CancellationToken cancellationToken)
        {
            // Waiting with the same token makes cancellation end the block with an
            // OperationCanceledException instead of a normal return.
            TaskEx.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken).Wait(cancellationToken);
        }
    }
}
