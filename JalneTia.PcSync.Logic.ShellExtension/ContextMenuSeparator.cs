/*
 * Represents a menu separator as an IContextMenuItem whose properties all return fixed values:
 * disabled, separator, empty strings and ContextMenuAction.None. Because it holds no state, it
 * needs no constructor arguments and every instance behaves the same.
 */
using JalneTia.PcSync.Logic.ShellExtension.Contracts;

namespace JalneTia.PcSync.Logic.ShellExtension
{
    public class ContextMenuSeparator : IContextMenuItem
    {
        public bool IsEnabled
        {
            get { return false; }
        }

        public bool IsSeparator
        {
            get { return true; }
        }

        public string Verb
        {
            get { return string.Empty; }
        }

        public string MenuText
        {
            get { return string.Empty; }
        }

        public string MenuDescription
        {
            get { return string.Empty; }
        }

        public string BitmapFileName
        {
            get { return string.Empty; }
        }

        public ContextMenuAction Action
        {
            get { return ContextMenuAction.None; }
        }
    }
}
