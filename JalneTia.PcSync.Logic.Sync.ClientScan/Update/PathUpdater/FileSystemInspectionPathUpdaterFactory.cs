/*
 * Holds the time provider, etag generator and client inspector and hands them to each new
 * FileSystemInspectionPathUpdater created for a list of old path nodes.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater
{
    public class FileSystemInspectionPathUpdaterFactory : IDefaultPathUpdaterFactory<IClientScanNode>
    {
        private readonly ITimeProvider timeProvider;
        private readonly IUniqueStringGenerator etagGenerator;
        private readonly IClientInspector clientInspector;

        /// <summary>
        /// Arguments are stored without checks; a null only surfaces when Create builds an updater,
        /// whose constructor throws ArgumentNullException.
        /// </summary>
        public FileSystemInspectionPathUpdaterFactory(
            ITimeProvider timeProvider,
            IUniqueStringGenerator etagGenerator,
            IClientInspector clientInspector)
        {
            this.timeProvider = timeProvider;
            this.etagGenerator = etagGenerator;
            this.clientInspector = clientInspector;
        }

        public IPathUpdater<IClientScanNode> Create(
            IEnumerable<IClientScanNode> oldNodes)
        {
            // A new updater per call, because each one is bound to the old nodes of one path.
            return new FileSystemInspectionPathUpdater(oldNodes, this.timeProvider, this.etagGenerator, this.clientInspector);
        }
    }
}
