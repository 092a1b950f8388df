/*
 * Keeps an exponential backoff level, step, between zero and maximumStep and turns it into a
 * randomized delay. AscendInterval raises the level by one, and DescendInterval lowers it by two
 * or drops it to zero. GetRandomDelayMillis returns zero at level zero; otherwise it returns a
 * value around base times two to the power of step minus one.
 */
using System;
using NLog;

namespace JalneTia.Communication.RestFs.TrafficControl
{
    public class TrafficInterval : ITrafficInterval
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly int baseIntervalMillis;
        private readonly int maximumStep;
        private readonly Random random;
        private int step;
        
        public TrafficInterval(int baseIntervalMillis, int maximumStep)
        {
            // Both settings must be positive; zero or negative values throw.
            if (baseIntervalMillis <= 0)
            {
                throw new ArgumentException("baseIntervalMillis cannot be negative or null");
            }

            if (maximumStep <= 0)
            {
                throw new ArgumentException("maximumStep cannot be negative or null");
            }

            this.baseIntervalMillis = baseIntervalMillis;
            this.maximumStep = maximumStep;
            this.random = new Random();

            this.step = 0; // initialize with no delay
        }

        public int GetRandomDelayMillis()
        {
            if (this.step == 0) // first request -> no delay
            {
                return 0;
            }

            // The delay doubles per step around mid and is drawn uniformly from 75% of mid up to,
            // but not including, 125%. For example, base 1000 at step 3 gives mid 4000 and a delay
            // from 3000 to 4999.
            double mid = this.baseIntervalMillis * Math.Pow(2.0, this.step - 1);
            double left = mid * 3.0 / 4.0;
            double right = mid * 5.0 / 4.0;

            int delay = this.random.Next((int)left, (int)right);

            Logger.Debug("step: {0}, left: {1}, mid: {2}, right: {3}, delay: {4}", this.step, left, mid, right, delay);

            return delay;
        }

        public void AscendInterval()
        {
            // The level stops rising at maximumStep, which caps the largest delay.
            if (this.step >= this.maximumStep)
            {
                return;
            }

            this.step++;
        }

        public void DescendInterval()
        {
            // Steps 1 and 2 fall straight to 0; step 5, for example, goes to 3, then 1, then 0.
            if (this.step <= 2)
            {
                this.step = 0; // initial value -> no delay
                return;
            }

            this.step -= 2; // decrease by 2 because returning a request will count as 1 additional request
        }
    }
}
