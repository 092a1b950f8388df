/*
 * Reports sync progress, receiving the joined tree's root node on each call.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts
{
    public interface ISyncProgressNotifier
    {
        void Notify(IJoinedNode rootNode);
    }
}
