/*
 * Maps a context menu action and an enabled flag to its menu item.
 */
namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IShellExtensionResourceConverter
    {
        IContextMenuItem GetContextMenuItem(ContextMenuAction contextMenuAction, bool isEnabled);
    }
}
