/*
 * Binds the generic data-and-digest tree node to the client scan types by supplying
 * ClientScanDigest as the digest factory. Each CreateDigest override forwards its arguments
 * unchanged to the ClientScanDigest constructor with the matching parameters.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Node
{
    /// <summary>
    /// Implementation of <see cref="IClientScanNode"/>.
    /// </summary>
    public class ClientScanNode : AbstractDataDigestNode<ClientScanNode, IClientScanNode, IClientScanData, IClientScanDigest>,
        IClientScanNode
    {
        public ClientScanNode(IClientScanData data)
            : base(data)
        {
        }

        /// <summary>
        /// No checks are made here; argument handling is left to ClientScanDigest.
        /// </summary>
        protected override IClientScanDigest CreateDigest(IClientScanData data)
        {
            return new ClientScanDigest(data);
        }

        protected override IClientScanDigest CreateDigest(IClientScanData data, IClientScanDigest digestOverChildNodes)
        {
            return new ClientScanDigest(data, digestOverChildNodes);
        }

        protected override IClientScanDigest CreateDigest(IEnumerable<IClientScanDigest> childNodeTotalDigestValues)
        {
            return new  ClientScanDigest(childNodeTotalDigestValues);;
        }
    }
}
