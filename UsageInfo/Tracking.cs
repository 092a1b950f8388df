using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using NLog;
using SharedCode.Interfaces;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace UsageInfo
{
    /// <summary>
    /// Tracking class that holds EnqueuingStopped/IsEnqueuingStopped
    /// </summary>
    public class Tracking : ITracking
    {
        #region constants

        /// <summary>
        /// Max length of tracking queue.
        /// </summary>
        private const int MaxTrackingQueuesize = 100;

        #endregion

        #region static fields

        /// <summary>
        /// Class for logging.
        /// </summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// ManualResetEvent to wait for tracking events.
        /// </summary>
        private static readonly ManualResetEvent Mre = new ManualResetEvent(false);

        /// <summary>
        /// ManualResetEvent to wait for all tracking events handled in queue.
        /// </summary>
        private static readonly ManualResetEvent MreAllHandled = new ManualResetEvent(true);

        #endregion

        #region fields

        /// <summary>
        /// Object that sends the tracking urls.
        /// </summary>
        private readonly ITrackingSender trackingSender;

        /// <summary>
        /// Queue of tracking urls waiting to be sent.
        /// </summary>
        private readonly Queue<string> trackingQueue;

        /// <summary>
        /// Collects error events and reports their counts.
        /// </summary>
        private readonly ErrorTracking errorTrackingInstance;

        /// <summary>
        /// Indicates whether Exit was already called.
        /// </summary>
        private bool exited;

        /// <summary>
        /// Indicates whether tracking was started.
        /// </summary>
        private bool started;

        /// <summary>
        /// Lock for accessing the tracking queue.
        /// </summary>
        private readonly object lockQueue = new object();

        #endregion

        #region initialization
        /// <summary>
        /// Creates a new class instance for tracking usages of this program.
        /// </summary>
        /// <param name="branding">The branding object that holds values for the AccountNameSuffix and TrackingBrand.</param>
        /// <param name="trackingSender">Object that sends the usage info to the web-backend is injected.
        /// This is neccessary for testing. 
        /// Production code uses a TrackingSender object, via a MEF import.
        /// Test code uses a mock for the ITrackingSender its constructor.</param>
        /// <param name="application">Application object that holds the running program application version.</param>
        /// <param name="programConfiguration">The program configuration that holds the tracking URL.</param>
        /// <param name="errorTrackingCollectionIntervalInMinutes">interval in minutes to collect error events and send a tracking event with the error counts.</param>
        public Tracking(IBranding branding, ITrackingSender trackingSender, IApplication application, IProgramConfiguration programConfiguration, int errorTrackingCollectionIntervalInMinutes)
        {
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (trackingSender == null)
            {
                throw new ArgumentNullException("trackingSender");
            }

            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            this.IsEnqueuingStopped = false;

            // The capacity only presizes the queue; the cap of 100 is enforced in
            // EnQueueTrackingEvent.
            this.trackingQueue = new Queue<string>(MaxTrackingQueuesize);

            this.trackingSender = trackingSender;

            Version = application.ProductVersion;
            TrackingUrlPrefix = programConfiguration.TrackingUrl;
            AccountNameSuffix = branding.GetBrandingValue<string>("AccountNameSuffix");
            Brand = branding.GetBrandingValue<string>("TrackingBrand");

            // Started last, because its thread calls back into EnQueueTrackingEvent, which needs
            // the queue and branding values set above.
            this.errorTrackingInstance = new ErrorTracking(this, errorTrackingCollectionIntervalInMinutes);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the naked tracking URL.
        /// </summary>
        private string TrackingUrlPrefix
        { get; set; }

        /// <summary>
        /// Gets or sets the brand Alias.
        /// </summary>
        private string Brand
        { get; set; }

        /// <summary>
        /// Gets or sets the program version.
        /// </summary>
        private string Version
        { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EnqueuingStopped.
        /// </summary>
        private bool IsEnqueuingStopped
        { get; set; }

        /// <summary>
        /// Gets or sets the account name suffix.
        /// </summary>
        private string AccountNameSuffix
        { get; set; }

        #endregion

        /// <summary>
        /// Order matters: error counts are flushed into the queue first, then enqueuing is closed,
        /// then the sender is given up to 10 seconds to drain it.
        /// </summary>
        public void Exit()
        {
            // Without a running sender thread nothing would drain the queue, so the wait is
            // skipped entirely.
            if (this.started == false)
            {
                Logger.Debug("Tracking.Exit(): Was not started");
                return;
            }
            if (this.exited == true)
            {
                Logger.Error("Tracking.Exit(): Was already exited");
                return;
            }

            // Set before the shutdown steps so a second Exit returns at once; these flags are not
            // locked.
            this.exited = true;

            this.errorTrackingInstance.Stop();

            StopEnqueuing();

            WaitForQueueEmptyAndAllHandled(10000);
        }

        /// <summary>
        /// Add an event for further seding to queue thread.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="bereichslabels">The bereichslabels for the numbers, e.g: count=5&user=7 </param>
        /// <param name="email">The email address</param>
        /// <param name="hid">The EMD Hashed-Id </param>
        /// <returns>Returns a value indicating whether enqueued. True == success False == else</returns>
        public bool EnQueueTrackingEvent(string section, string bereichslabels, string email, string hid)
        {
            string url = ComposeTrackingUrl(section, bereichslabels, email, hid);

            if (url != null)
            {
                // A null url here would be treated as an empty-queue marker by DequeueUrl's
                // caller, so only non-null urls are enqueued.
                return EnQueueTrackingEvent(url);
            }

            return false;
        }

        /// <summary>
        /// Add an event for further seding to queue thread.
        /// </summary>
        /// <param name="url">url to send.</param>
        /// <returns>Returns a value indicating whether the url is enqueued. True == enqueued, false == not enqueued.</returns>
        public bool EnQueueTrackingEvent(string url)
        {
            Logger.Debug("Tracking.EnQueueTrackingEvent invoked, url='" + url + "'");
            bool enqueued = false;

            lock (this.lockQueue)
            {
                if (this.IsEnqueuingStopped)
                {
                    Logger.Debug("Tracking.EnQueueTrackingEvent: Enqueuing is stopped");
                }
                else
                {
                    // When full, the new event is dropped and false returned; older entries are
                    // kept.
                    if (this.trackingQueue.Count < MaxTrackingQueuesize)
                    {
                        this.trackingQueue.Enqueue(url);
                        // Mre wakes the sender thread; MreAllHandled is reset so Exit waits until
                        // this url has been sent.
                        Mre.Set();
                        MreAllHandled.Reset();
                        enqueued = true;
                    }
                    else
                    {
                        Logger.Error("Tracking.EnQueueTrackingEvent: Queue is full");
                    }
                }
            }

            return enqueued;
        }

        public void StartTracking()
        {
            new Thread(this.TrackingBackgroundThread) { Name = "TrackingThread", IsBackground = true }.Start();
            // started is set after Start, so Exit called concurrently may still see false and skip
            // the drain.
            this.started = true;
        }

        /// <summary>
        /// Tracks an error, this calls TrackError at the errorTrackingInstance.
        /// </summary>
        /// <param name="errorEventName">Error event name.</param>
        public void TrackError(string errorEventName)
        {
            Logger.Debug(CultureInfo.InvariantCulture, "TrackError: {0}", errorEventName);
            this.errorTrackingInstance.TrackError(errorEventName);
        }

        /// <summary>
        /// Wait for all enqueued elements to have been dequeued and (hopefully successfully) handled.
        /// </summary>
        /// <param name="timeout">time to wait.</param>
        private static void WaitForQueueEmptyAndAllHandled(int timeout)
        {
            // The result is ignored: after the timeout Exit returns even if urls are still queued.
            MreAllHandled.WaitOne(timeout);
        }

        /// <summary>
        ///  builds the tracking url
        /// </summary>
        /// <param name="section">The section</param>
        /// <param name="bereichslabels">The content of the Bereichslabels, e.g: count=5&user=7 </param>
        /// <param name="email">The email address</param>
        /// <param name="hid">The EMD Hashed-Id </param>
        /// <returns>The full tracking url</returns>
        private string ComposeTrackingUrl(string section, string bereichslabels, string email, string hid)
        {
            // we need to append the branding suffix to the email, but only if it was not already set before (branding component can indeed set suffix to null value explicitly)
            if (!String.IsNullOrEmpty(AccountNameSuffix) && (!String.IsNullOrEmpty(email) && (email.LastIndexOf('@') < 0)))
            {
                // Only a bare account name without '@' gets the suffix; a full address is used
                // unchanged.
                email = email + AccountNameSuffix;
            }
            // cache timestamp to avoid contention
            var ticks = Stopwatch.GetTimestamp();
            string userId;
            string user;
            if (!String.IsNullOrEmpty(email))
            {
                // The email is lower-cased before hashing, so case variants of one address give
                // the same id.
                userId = UtilityFunctions.GetSHA1Hash(email.ToLowerInvariant()).ToLowerInvariant();
                user = "e";
            }
            else
            {
                // calculate an artificial identifier based on time and a random value
                var rnd = new Random().Next();
                // Without an email each event gets a new id from timestamp and random value, so
                // events cannot be linked to one user; "r" marks such ids.
                userId = UtilityFunctions.GetSHA1Hash((ticks.ToString(CultureInfo.InvariantCulture)) + "." + rnd.ToString(CultureInfo.InvariantCulture)).ToLowerInvariant();
                user = "r";
            }

            // wa_mts holds Stopwatch ticks, not milliseconds since 1970.
            var timestamp = ticks.ToString(CultureInfo.InvariantCulture);
            var os = Environment.OSVersion.VersionString;
            var prefix = "pcst";
            var version = Version; // e.g. 3.2.5.1
            var brand = Brand; // e.g. 12345

            prefix = Uri.EscapeUriString(prefix);
            if (bereichslabels != null)
            {
                // EscapeUriString keeps '&' and '=', so the "count=5&intervalminutes=15" pairs
                // stay separate query parameters.
                bereichslabels = Uri.EscapeUriString(bereichslabels);
            }
            userId = Uri.EscapeUriString(userId);
            user = Uri.EscapeUriString(user);
            brand = Uri.EscapeUriString(brand);
            timestamp = Uri.EscapeUriString(timestamp);
            version = Uri.EscapeUriString(version);
            os = Uri.EscapeUriString(os);

            // section is appended unescaped, so it must already be valid in a query string.
            string trackingUrl = TrackingUrlPrefix +
                "?" +
                prefix +
                "." +
                section +
                "&" +
                prefix +
                "_version=" +
                version +
                "&" +
                prefix +
                "_os=" +
                os +
                (!String.IsNullOrEmpty(bereichslabels) ? ("&" + bereichslabels) : string.Empty) +
                "&wa_id=" +
                prefix +
                "&wa_uas=" +
                userId +
                "&wa_rec=" +
                user +
                "&wa_brand=" +
                brand +
                "&wa_mts=" +
                timestamp;

            // add HID if provided
            if (!String.IsNullOrEmpty(hid))
            {
                trackingUrl = trackingUrl + "&hid=" + Uri.EscapeUriString(hid);
            }

            return trackingUrl;
        }

        /// <summary>
        /// Dequeues the next queue element.
        /// </summary>
        /// <param name="isNowEmpty">the Queue is empty.</param>
        /// <param name="isEnqueuingStopped">Enqueued stopped.</param>
        /// <returns>The url that was dequeued.</returns>
        private string DequeueUrl(out bool isNowEmpty, out bool isEnqueuingStopped)
        {
            string url = null;
            isNowEmpty = false;
            lock (this.lockQueue)
            {
                // in locked section, we read the state, this indicates if another thread has terminated the enqueuing
                isEnqueuingStopped = this.IsEnqueuingStopped;

                if (this.trackingQueue != null)
                {
                    if (this.trackingQueue.Count > 0)
                    {
                        // isNowEmpty is true only when this call took the last url, which drives
                        // MreAllHandled in the sender loop.
                        url = this.trackingQueue.Dequeue();

                        if (this.trackingQueue.Count == 0)
                        {
                            isNowEmpty = true;

                            // no more data => we won't need to wait for MRE
                            Mre.Reset();
                        }
                    }
                }
            }

            return url;
        }

        /// <summary>
        /// stops enqueueing.
        /// </summary>
        private void StopEnqueuing()
        {
            lock (this.lockQueue)
            {
                this.IsEnqueuingStopped = true;
            }
        }

        /// <summary>
        /// Tracking background thread dequeueing the urls from backend.
        /// </summary>
        private void TrackingBackgroundThread()
        {
            while (true)
            {
                bool queueEmpty;
                bool isEnqueuingStopped;
                var url = DequeueUrl(out queueEmpty, out isEnqueuingStopped);

                if (url != null)
                {
                    if (this.trackingSender != null)
                    {
                        this.trackingSender.SendRequest(url);
                    }

                    if (queueEmpty)
                    {
                        // Signalled after SendRequest returns, so Exit waits for the last request,
                        // not just the dequeue; a url enqueued during the send keeps it reset.
                        lock (this.lockQueue)
                        {
                            if (this.trackingQueue.Count == 0)
                            {
                                MreAllHandled.Set();
                            }
                        }

                        if (isEnqueuingStopped)
                        {
                            // stop parallel tracking
                            Logger.Debug("Tracking.TrackingBackgroundThread stopped");
                            // The thread ends only once enqueuing is closed and the queue has been
                            // drained.
                            break;
                        }
                    }
                }
                else if (isEnqueuingStopped)
                {
                    Logger.Debug("Tracking.TrackingBackgroundThread stopped");
                    break;
                }
                else
                {
                    // wait with a timeout since the state of the queue and the Mre may be out of sync
                    Mre.WaitOne(500); 
                }
            }
        }
    }
}
