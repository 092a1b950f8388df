using System.Threading;
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

// ReSharper disable once CheckNamespace
namespace JalneTia.PcSync.Logic.Sync.Core.Archive
{
    using System;

    /// <summary>
    /// Wraps another tree repository so that saves run on a worker thread while loads pass straight
    /// through. SaveTree records only the latest root under a lock, and starts a worker unless one
    /// is running. The worker takes the pending root and clears it, saves it outside the lock, and
    /// exits when nothing is pending. SaveTree returns before the data is written, so a LoadTree
    /// made right after it may read older state.
    /// </summary>
    public class AsyncArchiveTreeRepository : IArchiveTreeRepository
    {
        private readonly IArchiveTreeRepository backingTreeRepository;

        private readonly object locker;
        /// <summary>
        /// Set from thread creation until the worker finds nothing pending; read and written only
        /// under locker.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Pending work is marked by this flag rather than by a null check, so a null root passed
        /// to SaveTree still reaches the backing repository.
        /// </summary>
        private bool hasRootNodeToSave;
        private IJoinedNode rootNodeToSave;

        public AsyncArchiveTreeRepository(IArchiveTreeRepository backingTreeRepository)
        {
            if (backingTreeRepository == null)
            {
                throw new ArgumentNullException("backingTreeRepository");
            }

            this.backingTreeRepository = backingTreeRepository;

            locker = new object();
            isRunning = false;

            hasRootNodeToSave = false;
            rootNodeToSave = null;
        }

        public IJoinedNode LoadTree()
        {
            Logger.Debug("loading from backing repository");
            return backingTreeRepository.LoadTree();
        }

        public void SaveTree(IJoinedNode rootNode)
        {
            Logger.Debug("+++");
            lock (locker)
            {
                hasRootNodeToSave = true;
                // This overwrites any root not yet taken by the worker: saves of A, B and C during
                // one backing save lead to only C being saved next.
                rootNodeToSave = rootNode;
                if (isRunning)
                {
                    // invoked worker thread is still running
                }
                else
                {
                    isRunning = true;
                    // New threads are foreground by default, so a pending save keeps the process
                    // alive until the save finishes.
                    var serializerThread = new Thread(Run) { Name = "AsyncArchiveTreeRepositoryWorkerThread" };
                    serializerThread.Start();
                }
            }

            Logger.Debug("---");
        }

        private void Run()
        {
            Logger.Debug("+++");
            while (true)
            {
                IJoinedNode serializeRootNode;
                lock (locker)
                {
                    if (!hasRootNodeToSave)
                    {
                        // seems as if everything that could be serialized is serialized
                        // -> exit worker thread
                        isRunning = false;
                        Logger.Debug("---");
                        return;
                    }

                    serializeRootNode = rootNodeToSave;
                    rootNodeToSave = null;
                    hasRootNodeToSave = false;
                }

                Logger.Debug("saving to backing repository");
                // This runs outside the lock, so SaveTree callers are not blocked while the
                // backing save is in progress.
                backingTreeRepository.SaveTree(serializeRootNode);
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
