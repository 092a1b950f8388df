/*
 * Supplies the current time and blocking sleeps, measured in seconds, in milliseconds or as a
 * random span between two bounds. Only some of the sleeps can be cancelled.
 */
using System;
using System.Threading;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.Time
{
    public interface ITimeProvider
    {
        DateTime Now { get; }

        void SleepSeconds(int seconds);

        void SleepMilliseconds(int milliseconds);

        void SleepMilliseconds(int milliseconds, CancellationToken cancellationToken);

        void SleepRandomMilliseconds(int minMilliseconds, int maxMilliseconds, CancellationToken cancellationToken);
    }
}
