/*
 * Answers shell extension queries: the directory list, a path's sync status from its attribute
 * bits, and a selection's context menu, whose chosen action ExecuteContextMenuAction then runs.
 */
using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;

namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IShellExtensionRequests
    {
        List<string> GetDirectories();
        FileSystemItemSyncStatus GetSyncStatus(string path, uint attributes);
        IEnumerable<IContextMenuItem> GetContextMenu(List<string> pathList);
        void ExecuteContextMenuAction(List<string> pathList, ContextMenuAction action);
    }
}
