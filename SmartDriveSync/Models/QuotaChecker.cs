/*
 * Runs a background thread that fetches the user's quota with the stored credentials and raises
 * QuotaChanged on the dispatcher thread when the reported maximum space grows. Start launches the
 * loop, Stop signals it to end, and CheckQuota wakes it for an immediate check. Between checks the
 * loop waits on both events with a timeout that backs off from 10 seconds to one hour. The last
 * quota is kept in the user configuration, which both CheckQuotaNow and TriggerPacs read.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using CommunicationDefinitions.Interfaces;
using SharedCode;
using SharedCode.Interfaces;

using NLog;


namespace SmartDriveSync.Models
{
    /// <summary>
    /// Quota checker, fetches the user quota periodically.
    /// </summary>
    public class QuotaChecker : IDisposable
    {
        private readonly IProgramConfiguration programConfiguration;
        private readonly IUserConfiguration userConfiguration;
        private readonly IQuotaProvider quotaProvider;
        private readonly IPersonalAgentContextService personalAgentContextService;
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Manual reset, so once Stop is called the signal stays set and every later wait sees it.
        /// </summary>
        private readonly EventWaitHandle stopEvent;
        private readonly EventWaitHandle checkNowEvent;
        private bool disposed;
        private int intervalindex;

        public QuotaChecker(IProgramConfiguration programConfiguration,
                            IUserConfiguration userConfiguration,
                            IQuotaProvider quotaProvider,
                            IPersonalAgentContextService personalAgentContextService,
                            Dispatcher dispatcher)
        {
            this.programConfiguration = programConfiguration;
            this.userConfiguration = userConfiguration;
            this.quotaProvider = quotaProvider;
            this.personalAgentContextService = personalAgentContextService;
            this.dispatcher = dispatcher;
            this.stopEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            // Auto reset, so several CheckQuota calls made before the loop wakes result in a
            // single check.
            this.checkNowEvent = new EventWaitHandle(false, EventResetMode.AutoReset);    
        }

        ~QuotaChecker()
        {
            // Finalizer path leaves the wait handles alone, since they are managed objects with
            // their own finalization.
            Dispose(false);
        }

        public event EventHandler<QuotaChangedEventArgs> QuotaChanged;


        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        public void Start()
        {
            Thread quotaCheckerThread = new Thread(QuotaCheckLoop) { Name = "QuotaCheckerThread" };
            quotaCheckerThread.Start();
        }

        public void Stop()
        {
            this.stopEvent.Set();
        }

        public void CheckQuota()
        {
            this.checkNowEvent.Set();
        }

        #endregion

        #region Protected Method
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.stopEvent.Close();
                this.checkNowEvent.Close();
            }

            this.disposed = true;
        }
        #endregion

        #region Private Methodes

        private void TriggerPacs()
        {
            if (String.IsNullOrEmpty(this.programConfiguration.UasServiceId))
                return;

            ulong lastQuota = this.userConfiguration.LastQuota;
            // Only when the stored quota is none of the listed values is a service context
            // requested; its return value is not used.
            switch (lastQuota)
            {
                case 5368709203:
                case 6442451003:
                    // nothing to do
                    break;
                case 9663676505:
                case 10737418305:
                    break;

                default:
                    this.personalAgentContextService.GetServiceContext(this.userConfiguration.UserName, this.userConfiguration.Password);
                    break;

            }
        }


        private void QuotaCheckLoop()
        {
            // The first check runs immediately, before any waiting, and the back-off starts from
            // its first step.
            this.intervalindex = 0;
            CheckQuotaNow();

            EventWaitHandle[] waitHandles = new EventWaitHandle[2];
            waitHandles[0] = this.stopEvent;
            waitHandles[1] = this.checkNowEvent;
            // Catches a Stop issued before the thread reached this point, so the loop is skipped
            // entirely.
            bool stop = this.stopEvent.WaitOne(0);
            while (!stop)
            {
                // WaitAny reports the lowest signaled index, so a pending stop wins over a pending
                // check-now; a timeout is handled the same as check-now.
                switch (EventWaitHandle.WaitAny(waitHandles, GetCheckInterval()))
                {
                    case 0:                 //stop event
                        stop = true;
                        break;
                    case WaitHandle.WaitTimeout: // 258
                    case 1:            // check now event
                        TriggerPacs();
                        CheckQuotaNow();
                        break;
                }
            }
        }

        private int GetCheckInterval()
        {
            // Index is capped at 5, so successive calls return 10000, 10000, 60000, 600000 ms and
            // then 3600000 ms thereafter; CheckQuota does not reset it.
            if (this.intervalindex < 5) this.intervalindex++;
            switch (this.intervalindex) 
            {
                case 1: // 10 sec
                    return (10000);
                case 2: // 10 sec
                    return (10000);
                case 3: // 1 min
                    return (60000);
                case 4: // 10 min
                    return (600000);
                default: //1 hour
                    return (3600000); 
            }
        }

        private void CheckQuotaNow()
        {
            var quotaInfo = this.quotaProvider.GetQuotaInformation(this.userConfiguration.UserName, this.userConfiguration.Password);
            // A failed request leaves the stored quota unchanged, so the next successful check
            // still compares against it.
            if (quotaInfo.StatusCode != HttpStatusCode.OK)
            {
                return;
            }

            ulong lastQuota = this.userConfiguration.LastQuota;
            ulong newQuota = quotaInfo.MaxSpace;
            this.userConfiguration.LastQuota = newQuota;

            // A stored 0 means no earlier value, so the first successful fetch only records it;
            // otherwise, with last 100 and new 200, the event fires, while an equal or smaller
            // value is stored silently.
            if (lastQuota != 0 && (newQuota > lastQuota))
            {
                InvokeQuotaChangedEvent(newQuota);
            }
        }

        private void InvokeQuotaChangedEvent(ulong newQuota)
        {
            // Copies the delegate so an unsubscribe between the null check and the call cannot
            // null it.
            EventHandler<QuotaChangedEventArgs> handler = this.QuotaChanged;
            if (handler != null)
            {
                // Invoke is synchronous, so the checker thread waits until the handlers finish on
                // the dispatcher thread.
                this.dispatcher.Invoke(handler, this, new QuotaChangedEventArgs(newQuota));
            }
        }

        #endregion
    }

}
