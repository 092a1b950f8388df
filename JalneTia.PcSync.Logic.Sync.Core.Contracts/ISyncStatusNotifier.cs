/*
 * Reports sync status for the joined tree, which is passed in through its root node.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncStatusNotifier
    {
        void Notify(IJoinedNode rootNode);
    }
}
