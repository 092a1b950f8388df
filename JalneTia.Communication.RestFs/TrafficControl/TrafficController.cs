/*
 * Adapts request pacing to server hints. Each traffic-hint header value moves a shared interval up
 * or down, and DelayThisRequest waits a randomized time derived from that interval before a
 * request. A tracking event is recorded whenever it actually waits.
 */
using System;
using System.Threading;
using SharedCode.Interfaces;

namespace JalneTia.Communication.RestFs.TrafficControl
{
    public class TrafficController : ITrafficController
    {
        private readonly ITrafficInterval trafficInterval;
        private readonly ITrackingService trackingService;
        
        public TrafficController(ITrafficInterval trafficInterval, ITrackingService trackingService)
        {
            if (trafficInterval == null)
            {
                throw new ArgumentNullException("trafficInterval");
            }

            if (null == trackingService)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.trafficInterval = trafficInterval;
            this.trackingService = trackingService;
        }

        public void SetCurrentTrafficHint(string headerValue)
        {
            // An absent hint lowers the delay, just like any value other than REDUCE-REQUESTS.
            if (string.IsNullOrEmpty(headerValue))
            {
                this.trafficInterval.DescendInterval();
                return;
            }

            // The match ignores case, so reduce-requests also raises the interval by one step.
            if (string.Compare(headerValue, "REDUCE-REQUESTS", StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.trafficInterval.AscendInterval();
                return;
            }

            this.trafficInterval.DescendInterval();
        }

        public void DelayThisRequest(CancellationToken token)
        {
            int delayMillis = this.trafficInterval.GetRandomDelayMillis();
            // A zero delay, the no-backoff state, skips both tracking and waiting.
            if (delayMillis > 0)
            {
                // tracking zur erkennung von stau
                string eventParameter = "ns_type=hidden";
                eventParameter += "&interval=" + delayMillis;
                this.trackingService.TrackEvent("event.tc.warning", eventParameter);
                
                // Waits until the delay elapses or the token is cancelled, whichever comes first;
                // cancellation ends the wait early without throwing.
                token.WaitHandle.WaitOne(delayMillis);
            }
        }
    }
}
