/*
 * Feeds sync session state into request handling: share operations arrive at session start,
 * session end is signalled, and each joined tree snapshot delivers its root node.
 */
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IShellExtensionRequestsHelper
    {
        void HandleSessionStarted(IShareOperations shareOperations);
        void HandleSessionEnded();
        void HandleJoinedTreeSnapshotEvent(IJoinedNode rootNode);
    }
}
