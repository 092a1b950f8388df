/*
 * Connects the joined tree node to JoinedDigest. The two container overloads of CreateDigest build
 * a digest either from the node's data plus the children's aggregate or from the child digests
 * alone.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Node
{
    using System;
    using System.Collections.Generic;
    using PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using PcSync.Logic.Sync.Common.Immutable.Node;
    using PcSync.Logic.Sync.Core.Contracts.Node;

    public class JoinedNode : AbstractDataDigestNode<JoinedNode, IJoinedNode, IJoinedData, IJoinedDigest>, IJoinedNode
    {
        public JoinedNode(IJoinedData data) : base(data)
        {
        }

        protected override IJoinedDigest CreateDigest(IJoinedData data)
        {
            // JoinedData always reports IsContainer as true, and this data-only overload throws
            // InvalidOperationException instead of producing a digest.
            throw new InvalidOperationException("a non-container joined node must never exist (so we can not create digest for it)");
        }

        protected override IJoinedDigest CreateDigest(IJoinedData data, IJoinedDigest digestOverChildNodes)
        {
            return new JoinedDigest(data, digestOverChildNodes);
        }

        protected override IJoinedDigest CreateDigest(IEnumerable<IJoinedDigest> childNodeTotalDigestValues)
        {
            return new JoinedDigest(childNodeTotalDigestValues);
        }
    }
}
