/*
 * Keeps the last loaded or saved tree in memory in front of a backing repository. The first
 * LoadTree reads from the backing store, and later loads return the cached reference. SaveTree
 * skips the backing write when it receives the very object that is already cached. The class adds
 * no locking of its own.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository
{
    public class CachingTreeRepository : IServerScanTreeRepository
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServerScanTreeRepository backingTreeRepository;
        /// <summary>
        /// This is a flag rather than a null check, so a null tree returned by the backing
        /// repository is cached as well and is not reloaded.
        /// </summary>
        private bool hasCacheData;
        private IServerScanNode cachedRootNode;

        public CachingTreeRepository(IServerScanTreeRepository backingTreeRepository)
        {
            if (backingTreeRepository == null)
            {
                throw new ArgumentNullException("backingTreeRepository");
            }

            this.backingTreeRepository = backingTreeRepository;
            this.hasCacheData = false;
            this.cachedRootNode = null;
        }

        public IServerScanNode LoadTree()
        {
            if (this.hasCacheData)
            {
                Logger.Debug("loading from cache");

                return this.cachedRootNode;
            }

            Logger.Debug("loading from backing repository");

            this.cachedRootNode = this.backingTreeRepository.LoadTree();
            this.hasCacheData = true;

            return this.cachedRootNode;
        }

        public void SaveTree(IServerScanNode rootNode)
        {
            // This is a reference comparison: an equal but distinct tree instance is still written
            // to the backing repository.
            if (this.hasCacheData && (object)rootNode == (object)this.cachedRootNode)
            {
                Logger.Debug("saving is not required (tree is already in cache)");

                return;
            }

            Logger.Debug("saving to backing repository");

            // The cache is updated only after the backing save. If that save throws, saving the
            // same tree again retries it.
            this.backingTreeRepository.SaveTree(rootNode);

            this.hasCacheData = true;
            this.cachedRootNode = rootNode;
        }
    }
}
