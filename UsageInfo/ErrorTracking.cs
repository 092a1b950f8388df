using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UsageInfo
{
    /// <summary>
    /// Provides stuff to collect exceptions and report them in on tracking event.
    /// </summary>
    public class ErrorTracking
    {
        /// <summary>
        /// A web service that has usage information about this program.
        /// </summary>
        readonly ITracking trackingRef;

        /// <summary>
        /// Zeitspanne in Minuten, in der wir Felher protokollieren.
        /// </summary>
        readonly int errorTrackingCollectionIntervalInMinutes;

        /// <summary>
        /// Thread that waits and sends just tracking requests containing the number of errors occurred in a specific time span.
        /// </summary>
        readonly Thread errorTrackingThread;

        /// <summary>
        /// Dictionary containing the frequencies of errors.
        /// It maps strings from the errorEventName parameter of the TrackError method to their frequency.
        /// </summary>
        readonly Dictionary<string, long> sectionNameToErrorEventCountMap = new Dictionary<string, long>();

        /// <summary>
        /// Lock for accessing the sectionNameToErrorEventCountMap.
        /// </summary>
        readonly object lockDict = new object();

        /// <summary>
        /// Event that signals that error tracking that should be stopped.
        /// </summary>
        readonly AutoResetEvent stopEvent = new AutoResetEvent(false);

        /// <summary>
        /// Event that signals that error tracking has stopped.
        /// </summary>
        readonly AutoResetEvent stopCompletedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Event that signals that error tracking has started.
        /// </summary>
        readonly AutoResetEvent startedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Logger class.
        /// </summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts error tracking. The background thread that is started from here is stopped via '''Stop'''.
        /// </summary>
        /// <param name="trackingRef">Error counts are enqueued here.</param>
        /// <param name="errorTrackingCollectionIntervalInMinutes">error counters are collected within this interval.</param>
        public ErrorTracking(ITracking trackingRef, int errorTrackingCollectionIntervalInMinutes)
        {
            this.errorTrackingCollectionIntervalInMinutes = errorTrackingCollectionIntervalInMinutes;
            this.trackingRef = trackingRef;
            // The thread is background so a missed Stop never keeps the process alive.
            this.errorTrackingThread = new Thread(this.ErrorTrackingBackgroundThread) { Name = "ErrorTrackingThread", IsBackground = true };
            this.errorTrackingThread.Start();
            // Blocks until the thread has signalled startedEvent, so the collection interval
            // starts before the constructor returns.
            this.startedEvent.WaitOne();
        }

        /// <summary>
        /// Tracks an error by incrementing a count code.
        /// Thread includes the count to the tracking request periodically.
        /// </summary>
        /// <param name="errorEventName">Section name in the tracking request.</param>
        public void TrackError(string errorEventName)
        {
            lock (this.lockDict)
            {
                // Counts are keyed by the prefixed name, so the same errorEventName always lands
                // on one counter.
                var sectionName = ComposeErrorEventSectionName(errorEventName);
                if (!this.sectionNameToErrorEventCountMap.ContainsKey(sectionName))
                {
                    // First occurrence in the current interval starts at 1; the map is cleared
                    // after every report.
                    this.sectionNameToErrorEventCountMap.Add(sectionName, 1);
                }
                else
                {
                    long count;
                    this.sectionNameToErrorEventCountMap.TryGetValue(sectionName, out count);

                    // increment count
                    count++;
                    // The count is replaced by remove and add; the net effect is the same as
                    // assigning the indexer.
                    this.sectionNameToErrorEventCountMap.Remove(sectionName);
                    this.sectionNameToErrorEventCountMap.Add(sectionName, count);
                }
            }
        }
 
        /// <summary>
        /// Stops error tracking initiated via the constructor.
        /// </summary>
        /// <returns>true == success.</returns>
        public bool Stop()
        {
            // if nobody was interested in error tracking data, it is ok if we stop here
            if (!this.errorTrackingThread.IsAlive)
            {
                // Also reached when the thread already ended after an earlier Stop, since it exits
                // after handling the stop event.
                Logger.Error("ErrorTracking.Stop(): Thread isn't alive");
                return false;
            }

            // stopEvent is auto-reset, so this one Set wakes the waiting thread exactly once.
            this.stopEvent.Set();
            // Waits at most 10 seconds for the final flush of counts; on timeout the thread may
            // still enqueue later.
            if (!this.stopCompletedEvent.WaitOne(10000))
            {
                Logger.Error("ErrorTracking.Stop(): stopCompletedEvent.WaitOne(10000) timed out");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Composes the tracking request Bereichslabels from the count of error events and the time-interval.
        /// </summary>
        /// <param name="count">count of error events.</param>
        /// <param name="interval">interval in minutes.</param>
        /// <returns>Bereichslabels</returns>
        static string ComposeBereichsLabels(long count, long interval)
        {
            // Example: count 6 over 15 minutes gives "count=6&intervalminutes=15", which becomes
            // the bereichslabels of the tracking URL.
            return "count=" + count + "&intervalminutes=" + interval;
        }

        /// <summary>
        /// Creates a section name for the usage tracking event.
        /// Example names are 'event.error.setup.missingadminrights' and 'event.error.appdata.cantwrite'.
        /// We have to have a common prefix, 'event.error.' for all error related events in order to separate them from 
        /// regular events.
        /// </summary>
        /// <param name="errorEventName">The name for the specific error event.</param>
        /// <returns>Full section name.</returns>
        static string ComposeErrorEventSectionName(string errorEventName)
        {
            // Example: "appdata.cantwrite" becomes "event.error.appdata.cantwrite"; null gives
            // "event.error.".
            return "event.error." + errorEventName;
        }

        /// <summary>
        /// Thread that sleeps for a specific time and when the time is up sends the error count via the slot.
        /// When the number of errors occurred in the interval are collected (e.g. 6 errors with code 404), then 
        /// they are sent with a tracking request and the counters are resetted.
        /// </summary>
        void ErrorTrackingBackgroundThread()
        {
            // signal that the thread has started
            this.startedEvent.Set();

            // Each pass is one collection window; the loop only ends after a stop event has
            // flushed the counts.
            while (true)
            {
                // get current time in milliseconds
                var startMillis = UtilityFunctions.GetCurrentMillis();

                // wait for stopping event or collect all wait for time and no stopping.
                if (this.stopEvent.WaitOne(this.errorTrackingCollectionIntervalInMinutes * 1000 * 60))
                {
                    // got stopping event
                    var millis = UtilityFunctions.GetCurrentMillis() - startMillis;
                    // Reports the real elapsed part of the window, truncated to whole minutes; a
                    // stop after 90 seconds reports 1, after 30 seconds reports 0.
                    EnqueueAllCollectedErrorEvents(millis / 1000 / 60);

                    // Set only after the flush, so Stop returning true means the final counts were
                    // handed to the tracking queue.
                    this.stopCompletedEvent.Set();

                    break;
                }
                else
                {
                    // got no stop event, we can include the whole interval length
                    EnqueueAllCollectedErrorEvents(this.errorTrackingCollectionIntervalInMinutes);
                }
            }
        }

        /// <summary>
        /// Thread-safe wrapper method for accessing error even count dictionary.
        /// </summary>
        /// <param name="interval">interval in minutes.</param>
        void EnqueueAllCollectedErrorEvents(long interval)
        {
            lock (this.lockDict)
            {
                // Holding the lock during the flush keeps TrackError from adding to the map while
                // it is iterated and cleared.
                NotThreadsafeEnqueueAllCollectedErrorEvents(interval);
            }
        }

        /// <summary>
        /// Iterates over the dictionary with error counts and sends a backend request for every entry.
        /// </summary>
        /// <param name="interval">interval in minutes.</param>
        void NotThreadsafeEnqueueAllCollectedErrorEvents(long interval)
        {
                // insert key-value items in log
                foreach (var item in this.sectionNameToErrorEventCountMap)
                {
                    // Enumerating a Dictionary while it is changed throws, so this must stay under
                    // lockDict.
                    NotThreadsafeEnqueueErrorEventCountItem(item, interval);
                }

                // Counters restart from zero for the next window, so every reported count covers
                // only one interval.
                this.sectionNameToErrorEventCountMap.Clear();
        }

        /// <summary>
        /// Sends a tracking request for a error count item.
        /// </summary>
        /// <param name="item">sectionName to errorCount</param>
        /// <param name="interval">interval in minutes.</param>
        void NotThreadsafeEnqueueErrorEventCountItem(KeyValuePair<string, long> item, long interval)
        {
            var bereichslabels = ComposeBereichsLabels(item.Value, interval);
            // No email or hid is passed, so error counts get a random user id in the URL.
            this.trackingRef.EnQueueTrackingEvent(item.Key, bereichslabels, null, null);
        }
    }
}
