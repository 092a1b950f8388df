/*
 * Holds the sync processor state as immutable snapshots that each Change method replaces under one
 * lock. Every snapshot is queued and delivered in order to the listener on a thread started by the
 * constructor. The run state cycles Stopped, Starting, Started, Stopping, Stopped, and each step
 * accepts only the expected predecessor. The flag setters skip values that did not change.
 * ChangeToStarted creates the AbortForwarder, InitSingleSession replaces it for each session,
 * ChangeToStopping aborts it and ChangeToStopped sets it to null. The worker thread ends after
 * delivering a Stopped snapshot with starting blocked.
 */
namespace JalneTia.PcSync.Logic.Sync.Core
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using NLog;

    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;

    public class SyncProcessorStateController : ISyncProcessorStateController
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISyncProcessorStateListener listener;
        private readonly object locker;
        /// <summary>
        /// Producers enqueue and pulse under the lock and RunWorker dequeues, so Change methods
        /// never wait for the listener to finish.
        /// </summary>
        private readonly Queue<SyncProcessorState> queue;

        public SyncProcessorStateController(ISyncProcessorStateListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            this.listener = listener;

            this.locker = new object();
            this.queue = new Queue<SyncProcessorState>();

            // The initial snapshot is stopped, not blocked, disconnected and unbalanced, with no
            // stop result or transfer info; it is not enqueued, so the listener never receives it.
            this.State = new SyncProcessorState(
                    RunState.Stopped,
                    null,
                    false,
                    false,
                    false,
                    null);

            // A foreground thread, so it keeps the process alive until its exit condition in
            // RunWorker is met.
            var worker = new Thread(this.RunWorker) { Name = "SyncProcessorInternalStateThread" };
            worker.Start();
        }

        /// <summary>
        /// Null until the first ChangeToStarted, null again after ChangeToStopped, and replaced by
        /// InitSingleSession and ChangeToStarted.
        /// </summary>
        public IAbortForwarder AbortForwarder { get; private set; }

        public SyncProcessorState State { get; private set; }

        public bool InitSingleSession()
        {
            Logger.Debug("+++");

            lock (this.locker)
            {
                // ensure expected run state ...
                if (this.State.RunState != RunState.Started)
                {
                    Logger.Debug("--- failed; expected run state 'started' does not match");
                    return false;
                }

                // refresh abort forwarder
                this.AbortForwarder.Abort();
                this.AbortForwarder = new AbortForwarder();

                // change state
                this.State = new SyncProcessorState(
                    this.State.RunState,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    true,
                    false,
                    null);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
            }

            Logger.Debug("--- ok; abort forwarder refreshed");
            return true;
        }

        public bool ChangeToStarting()
        {
            lock (this.locker)
            {
                Logger.Debug("+++ old run state: {0}", this.State.RunState);

                // ensure expected old state ...
                if (this.State.RunState != RunState.Stopped)
                {
                    Logger.Debug("--- failed to change run state; expected old run state 'started' does not match");
                    return false;
                }

                if (this.State.IsStartingBlocked)
                {
                    Logger.Debug("--- failed to change run state; starting is blocked");
                    return false;
                }

                // change state
                this.State = new SyncProcessorState(
                        RunState.Starting,
                        null,
                        this.State.IsStartingBlocked,
                        this.State.IsConnected,
                        this.State.IsBalanced,
                        this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
                Logger.Debug("--- new run state: {0}", this.State.RunState);
            }

            return true;
        }

        public bool ChangeToStarted()
        {
            lock (this.locker)
            {
                Logger.Debug("+++ old run state: {0}", this.State.RunState);

                // ensure expected old state ...
                if (this.State.RunState != RunState.Starting)
                {
                    Logger.Debug("not possible to start any more");
                    this.ChangeToStopped(); // Force back to stopped!!!
                    return false;
                }

                // init abort forwarder
                this.AbortForwarder = new AbortForwarder();

                // change state
                this.State = new SyncProcessorState(
                    RunState.Started,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    this.State.IsConnected,
                    this.State.IsBalanced,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
                Logger.Debug("--- new run state: {0}", this.State.RunState);
            }

            return true;
        }

        public bool ChangeToStopping(StopResult stopResult)
        {
            lock (this.locker)
            {
                Logger.Debug("+++ old run state: {0}", this.State.RunState);

                // ensure expected old state and that current stop result is set ...
                if (this.State.RunState == RunState.Stopped
                    || this.State.RunState == RunState.Stopping)
                {
                    Logger.Debug(
                        "--- failed to change run state; expected old run state 'starting' or 'started' does not match");
                    return false;
                }

                // change abort forwarder to initiate session stop
                if (this.AbortForwarder != null)
                {
                    this.AbortForwarder.Abort();
                }

                // change state
                this.State = new SyncProcessorState(
                    RunState.Stopping,
                    stopResult,
                    this.State.IsStartingBlocked,
                    this.State.IsConnected,
                    this.State.IsBalanced,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
                Logger.Debug("--- new run state: {0}", this.State.RunState);
            }

            return true;
        }

        public void ChangeToStopped()
        {
            lock (this.locker)
            {
                Logger.Debug("+++ old run state: {0}", this.State.RunState);

                // ensure expected old state ...
                if (this.State.RunState != RunState.Stopping)
                {
                    throw new InvalidOperationException("fatal state mismatch while changing to run state 'stopped'");
                }

                // reset abort forwarder to ignore aborting
                this.AbortForwarder = null;

                // change state
                this.State = new SyncProcessorState(
                    RunState.Stopped,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    this.State.IsConnected,
                    this.State.IsBalanced,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
                Logger.Debug("--- new run state: {0}", this.State.RunState);
            }
        }

        public void ChangeIsStartingBlocked(bool newValue)
        {
            lock (this.locker)
            {
                // nothing to do if value did not really change ...
                if (this.State.IsStartingBlocked == newValue)
                {
                    return;
                }

                // change state
                this.State = new SyncProcessorState(
                    this.State.RunState,
                    this.State.StopResult,
                    newValue,
                    this.State.IsConnected,
                    this.State.IsBalanced,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
            }
        }

        public void ChangeIsConnected(bool newValue)
        {
            lock (this.locker)
            {
                // nothing to do if value did not really change ...
                if (this.State.IsConnected == newValue)
                {
                    return;
                }

                // change state
                this.State = new SyncProcessorState(
                    this.State.RunState,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    newValue,
                    this.State.IsBalanced,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
            }
        }

        public void ChangeBalancedState(bool newValue)
        {
            lock (this.locker)
            {
                // nothing to do if value did not really change ...
                if (this.State.IsBalanced == newValue)
                {
                    return;
                }

                // change state
                this.State = new SyncProcessorState(
                    this.State.RunState,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    this.State.IsConnected,
                    newValue,
                    this.State.TransferInfo);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
            }
        }

        public void ChangeTransferInfo(TransferInfo newValue)
        {
            lock (this.locker)
            {
                var oldTransferInfo = this.State.TransferInfo;

                // nothing to do if value did not really change ...
                if (oldTransferInfo == null && newValue == null)
                {
                    return;
                }

                if (oldTransferInfo != null && newValue != null && oldTransferInfo.FileCount == newValue.FileCount
                    && oldTransferInfo.FileBytes == newValue.FileBytes)
                {
                    return;
                }

                // change state
                this.State = new SyncProcessorState(
                    this.State.RunState,
                    this.State.StopResult,
                    this.State.IsStartingBlocked,
                    this.State.IsConnected,
                    this.State.IsBalanced,
                    newValue);
                this.queue.Enqueue(this.State);

                // wake up internal worker
                Monitor.Pulse(this.locker);
            }
        }

        private void RunWorker()
        {
            Logger.Debug("+++");

            SyncProcessorState state;

            do
            {
                lock (this.locker)
                {
                    // wait while queue is empty ...
                    while (this.queue.Count == 0)
                    {
                        Monitor.Wait(this.locker);
                    }

                    // get most recent state to process ...
                    state = this.queue.Dequeue();
                }

                if (state == null)
                {
                    // this should never happen ...
                    return;
                }

                // actual state processing ...
                this.listener.SyncProcessorStateChanged(state);

                // repeat until state stopped with starting blocked has been forwarded ...
            } while ((!state.IsStartingBlocked) || (state.RunState != RunState.Stopped));

            Logger.Debug("---");
        }
    }
}
