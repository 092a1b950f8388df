/*
 * Keeps the last loaded or saved root in memory in front of another tree repository. The first
 * LoadTree reads from the backing repository, and every later call returns that same object.
 * SaveTree skips the backing save when it is given the instance already cached, compared by
 * reference; otherwise it saves and then caches the new root. No locking is done.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Archive
{
    public class CachingArchiveTreeRepository : IArchiveTreeRepository
    {
        private readonly IArchiveTreeRepository backingTreeRepository;

        /// <summary>
        /// The flag is kept apart from the node so that a null tree, once loaded or saved, also
        /// counts as cached.
        /// </summary>
        private bool hasCacheData;
        private IJoinedNode cachedRootNode;

        public CachingArchiveTreeRepository(IArchiveTreeRepository backingTreeRepository)
        {
            if (backingTreeRepository == null)
            {
                throw new ArgumentNullException("backingTreeRepository");
            }

            this.backingTreeRepository = backingTreeRepository;

            hasCacheData = false;
            cachedRootNode = null;
        }

        public IJoinedNode LoadTree()
        {
            if (hasCacheData)
            {
                Logger.Debug("loading from cache");
                return cachedRootNode;
            }

            Logger.Debug("loading from backing repository");

            cachedRootNode = backingTreeRepository.LoadTree();
            hasCacheData = true;
            return cachedRootNode;
        }

        public void SaveTree(IJoinedNode rootNode)
        {
            // Only a different object causes a save; the cached instance returns here even if its
            // contents have changed.
            if (hasCacheData && ReferenceEquals(rootNode, cachedRootNode))
            {
                Logger.Debug("saving is not required (tree is already in cache)");
                return;
            }

            Logger.Debug("saving to backing repository");

            // The cache is updated only after the backing save, so a failed save is retried when
            // the same tree is saved again.
            backingTreeRepository.SaveTree(rootNode);
            hasCacheData = true;
            cachedRootNode = rootNode;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
