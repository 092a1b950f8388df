/*
 * Describes one shell context menu entry, with its verb, text, description, bitmap, enabled and
 * separator flags, and the share action that choosing it runs.
 */
namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public enum ContextMenuAction
    {
        None,
        EnableFolderSharing,
        DisableFolderSharing
    }

    public interface IContextMenuItem
    {
        bool IsEnabled { get; }
        bool IsSeparator { get; }
        string Verb { get; }
        string MenuText { get; }
        string MenuDescription { get; }
        string BitmapFileName { get; }
        ContextMenuAction Action { get; }
    }
}
