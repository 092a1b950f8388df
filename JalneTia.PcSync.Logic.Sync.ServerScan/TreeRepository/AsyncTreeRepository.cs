/*
 * Wraps another repository so that saves run on a background thread while loads pass straight
 * through. SaveTree only records the latest tree under a lock and starts a worker thread if none
 * is running. The worker repeatedly takes the pending tree and saves it until nothing is pending,
 * then marks itself stopped under the same lock. Trees submitted during a save overwrite each
 * other, so only the most recent one is written next.
 */
using System;
using System.Threading;
using NLog;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository
{
    public class AsyncTreeRepository : IServerScanTreeRepository
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerScanTreeRepository backingTreeRepository;
        private readonly object locker;
        private bool isRunning;
        /// <summary>
        /// This is a separate flag so that a null tree can still be queued and saved, since
        /// rootNodeToSave being null does not mean nothing is pending.
        /// </summary>
        private bool hasRootNodeToSave;
        private IServerScanNode rootNodeToSave;

        public AsyncTreeRepository(IServerScanTreeRepository backingTreeRepository)
        {
            if (backingTreeRepository == null)
            {
                throw new ArgumentNullException("backingTreeRepository");
            }

            this.backingTreeRepository = backingTreeRepository;
            this.locker = new object();
            this.isRunning = false;
            this.hasRootNodeToSave = false;
            this.rootNodeToSave = null;
        }

        /// <summary>
        /// Loads are not coordinated with queued saves, so this can return the backing tree before
        /// a pending save has reached it.
        /// </summary>
        public IServerScanNode LoadTree()
        {
            Logger.Debug("loading from backing repository");

            return this.backingTreeRepository.LoadTree();
        }

        public void SaveTree(IServerScanNode rootNode)
        {
            Logger.Debug("+++");

            lock (this.locker)
            {
                this.hasRootNodeToSave = true;
                this.rootNodeToSave = rootNode;

                // isRunning is set inside the lock before the thread starts, so concurrent callers
                // start at most one worker.
                if (!this.isRunning)
                {
                    this.isRunning = true;
                    new Thread(this.Run) { Name = "ServerScanAsyncTreeRepositoryWorkerThread" }.Start();
                }
            }

            Logger.Debug("---");
        }

        private void Run()
        {
            Logger.Debug("+++");

            for (;;)
            {
                IServerScanNode rootNodeToSave;

                lock (this.locker)
                {
                    // The empty check and clearing isRunning happen under one lock. A SaveTree
                    // arriving afterwards therefore sees false and starts a new worker, so a
                    // queued tree is not left unsaved.
                    if (!this.hasRootNodeToSave)
                    {
                        this.isRunning = false;

                        Logger.Debug("---");

                        break;
                    }

                    rootNodeToSave = this.rootNodeToSave;
                    this.rootNodeToSave = null;
                    this.hasRootNodeToSave = false;
                }

                Logger.Debug("saving to backing repository");

                // The save runs outside the lock, so SaveTree callers are not blocked while the
                // backing repository writes.
                this.backingTreeRepository.SaveTree(rootNodeToSave);
            }
        }
    }
}
