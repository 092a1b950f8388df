/*
 * Runs synchronization sessions on their own thread and drives them through a shared state
 * controller. Start moves the controller to starting and spawns the processor thread. Stop only
 * asks the controller to stop, and the processor thread notices this between sessions. Each
 * session sets up the session context and creates one balanced-state controller that the client
 * scanner, the server scanner and the sync worker share. The two scanners run on their own threads
 * while the worker runs on the processor thread, and both scanner threads are joined before the
 * next session. After each session the thread pauses for up to about 30 seconds, checking once per
 * second whether it should stop.
 */
using System;
using System.Threading;
using NLog;
using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

namespace JalneTia.PcSync.Logic.Sync.Core
{
    public class SyncProcessor : ISyncProcessor
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISyncProcessorStateController stateController;
        private readonly ISyncProcessorSessionContext sessionContext;
        /// <summary>
        /// Invoked once per session, so each session gets its own balanced-state controller instead
        /// of reusing the previous one.
        /// </summary>
        private readonly Func<IBalancedStateController> createBalancedStateController;
        private readonly ITimeProvider timeProvider;
        private readonly IClientScannerConfigurator clientScannerConfigurator;
        private readonly IServerScannerConfigurator serverScannerConfigurator;
        private readonly ISyncWorkerConfigurator syncWorkerConfigurator;

        #endregion


        #region Parameterized Constructor

        /// <summary>
        /// All seven dependencies are required, and any null throws ArgumentNullException. Nothing
        /// is started here; the processor stays idle until Start is called.
        /// </summary>
        public SyncProcessor(ISyncProcessorStateController stateController, ISyncProcessorSessionContext sessionContext, Func<IBalancedStateController> createBalancedStateController, ITimeProvider timeProvider, IClientScannerConfigurator clientScannerConfigurator, IServerScannerConfigurator serverScannerConfigurator, ISyncWorkerConfigurator syncWorkerConfigurator)
        {
            Logger.Debug("+++");

            if (stateController == null) { throw new ArgumentNullException("stateController"); }
            if (sessionContext == null) { throw new ArgumentNullException("sessionContext"); }
            if (createBalancedStateController == null) { throw new ArgumentNullException("createBalancedStateController"); }
            if (timeProvider == null) { throw new ArgumentNullException("timeProvider"); }
            if (clientScannerConfigurator == null) { throw new ArgumentNullException("clientScannerConfigurator"); }
            if (serverScannerConfigurator == null) { throw new ArgumentNullException("serverScannerConfigurator"); }
            if (syncWorkerConfigurator == null) { throw new ArgumentNullException("syncWorkerConfigurator"); }

            this.stateController = stateController;
            this.sessionContext = sessionContext;
            this.createBalancedStateController = createBalancedStateController;
            this.timeProvider = timeProvider;
            this.clientScannerConfigurator = clientScannerConfigurator;
            this.serverScannerConfigurator = serverScannerConfigurator;
            this.syncWorkerConfigurator = syncWorkerConfigurator;
        }

        #endregion


        #region ISyncProcessor implementation

        public SyncProcessorState State
        {
            // Read from the controller on every access and not cached, so it reflects changes made
            // by the processor thread.
            get { return stateController.State; }
        }

        public void BlockStarting()
        {
            // Only forwards the flag to the state controller. It neither stops a running processor
            // nor rejects a Start call by itself.
            stateController.ChangeIsStartingBlocked(true);
        }

        public void Start()
        {
            Logger.Debug("+++");

            // A thread is created only when the controller accepts the transition. A refused call
            // returns silently and gives the caller no indication.
            if (stateController.ChangeToStarting() == false)
            {
                Logger.Debug("--- not possible in this state");
                return;
            }

            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // RunProcessor returns.
            new Thread(RunProcessor) { Name = "SyncProcessorThread" }.Start();

            Logger.Debug("--- Ok");
        }

        public void Stop()
        {
            Logger.Debug("+++");

            // The stop is recorded as a normal stop with an empty message.
            var stopResult = new StopResult(StopResultCode.NormalStop, String.Empty);

            // Stop does not wait for the processor thread. The running session and the pause loop
            // find out about it by polling the controller's state.
            if (stateController.ChangeToStopping(stopResult) == false)
            {
                Logger.Debug("--- not possible in this state");
                return;
            }

            Logger.Debug("--- Ok");
        }

        #endregion


        #region private operations

        private void RunProcessor()
        {
            Logger.Debug("+++");

            // It may happen that someone calls Stop without prior call of Start,
            // i.e. we have a "short sequence".
            if (!stateController.ChangeToStarted())
            {
                Logger.Debug("--- short sequence ended ('starting' -> 'stopping' -> 'stopped')");
                return;
            }

            // last steps
            RunSessions();

            // Reached only after RunSessions returns, which it does only once the state is no
            // longer Started.
            stateController.ChangeToStopped();

            Logger.Debug("--- normal sequence ended ('starting' -> 'started' -> 'stopping' -> 'stopped')");
        }

        private void RunSessions()
        {
            Logger.Debug("+++");

            while (true)
            {
                // A session runs to completion before the run state is checked again, so a stop
                // requested during a session takes effect only when the session ends.
                RunSingleSession();

                // take an interruptible pause
                const int sleepCount = 30;
                for (int i = 0; i < sleepCount; i++)
                {
                    // if stopped ...
                    if (stateController.State.RunState != RunState.Started)
                    {
                        Logger.Debug("---");
                        return;
                    }

                    timeProvider.SleepSeconds(1);
                }
            }
        }

        private void RunSingleSession()
        {
            Logger.Debug("+++");

            // When setup fails, no scanners or worker are created, but RunSessions still pauses
            // and tries again.
            if (!sessionContext.Setup())
            {
                Logger.Debug("---");
                return;
            }

            // configure client scanner
            IBalancedStateController controllerWithPrivateData = createBalancedStateController();
            // The abort forwarder lets the state controller interrupt the scanners; the server
            // scanner also gets the session id from the context that Setup prepared.
            IScanner<IClientScanNode> clientScanner = clientScannerConfigurator.Configure(controllerWithPrivateData, stateController.AbortForwarder);

            // configure server request
            IScanner<IServerScanNode> serverScanner = serverScannerConfigurator.Configure(controllerWithPrivateData, stateController.AbortForwarder, sessionContext.ServerSessionId);

            // configure sync worker and run it as current thread
            ISyncWorker syncWorker = syncWorkerConfigurator.Configure(stateController, controllerWithPrivateData, clientScanner, serverScanner, sessionContext.ServerSessionId);

            // spawn thread to do client scanning
            Logger.Debug("starting client scanner thread ...");
            Thread clientScannerThread = new Thread(clientScanner.Run) {Name = "ClientScannerThread"};
            clientScannerThread.Start();

            // spawn thread to do server requests
            Logger.Debug("starting server scanner thread ...");
            Thread serverScannerThread = new Thread(serverScanner.Run) {Name = "ServerScannerThread"};
            serverScannerThread.Start();

            Logger.Debug("running sync worker ...");
            // Runs on the processor thread and blocks it until the worker returns, so the scanners
            // are joined only after that.
            syncWorker.Work();
            Logger.Debug("sync worker ended");

            Logger.Debug("joining client scanner thread ...");
            // Both scanners are joined before the next session creates new ones. If a scanner's
            // Run does not return, this call blocks the processor thread.
            clientScannerThread.Join();
            Logger.Debug("joining server scanner thread ...");
            serverScannerThread.Join();

            Logger.Debug("---");
        }

        #endregion
    }
}
