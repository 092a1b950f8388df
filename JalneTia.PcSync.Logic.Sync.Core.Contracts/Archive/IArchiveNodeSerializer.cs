/*
 * Converts in both directions between an in-memory joined node and its ArchiveNodeSerial form.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive
{
    public interface IArchiveNodeSerializer
    {
        IJoinedNode SerialToNormal(ArchiveNodeSerial nodeSerial);
        ArchiveNodeSerial NormalToSerial(IJoinedNode node);
    }
}
