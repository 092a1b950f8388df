/*
 * Binds the generic data-and-digest node base to server-scan types. It does this by supplying the
 * three digest factories, and each factory forwards to the ServerScanDigest constructor with the
 * matching parameters.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Node
{
    public class ServerScanNode : AbstractDataDigestNode<ServerScanNode, IServerScanNode, IServerScanData, IServerScanDigest>, IServerScanNode
    {
        /// <summary>
        /// The data is passed to the base as-is, and this class adds no validation of its own.
        /// </summary>
        public ServerScanNode(IServerScanData data)
            : base(data)
        {
        }

        protected override IServerScanDigest CreateDigest(IServerScanData data)
        {
            return new ServerScanDigest(data);
        }

        protected override IServerScanDigest CreateDigest(IServerScanData data, IServerScanDigest digestOverChildNodes)
        {
            return new ServerScanDigest(data, digestOverChildNodes);
        }

        protected override IServerScanDigest CreateDigest(IEnumerable<IServerScanDigest> childNodeTotalDigestValues)
        {
            return new ServerScanDigest(childNodeTotalDigestValues);
        }
    }
}
