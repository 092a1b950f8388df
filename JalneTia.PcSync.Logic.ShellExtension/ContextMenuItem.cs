/*
 * Holds the values of one context menu entry, set once by the constructor and exposed read-only
 * through IContextMenuItem. The private setters mean nothing outside this class can change an
 * entry after it is built.
 */
using JalneTia.PcSync.Logic.ShellExtension.Contracts;

namespace JalneTia.PcSync.Logic.ShellExtension
{
    public class ContextMenuItem : IContextMenuItem
    {
        public ContextMenuItem(bool isEnabled, bool isSeparator, string verb,
            string menuText, string menuDescription, string bitmapFileName, ContextMenuAction action)
        {
            IsEnabled = isEnabled;
            // The separator flag is stored as given, so callers must keep it consistent with the
            // other arguments themselves.
            IsSeparator = isSeparator;
            Verb = verb;
            MenuText = menuText;
            MenuDescription = menuDescription;
            BitmapFileName = bitmapFileName;
            Action = action;
        }

        public bool IsEnabled { get; private set; }
        public bool IsSeparator { get; private set; }
        public string Verb { get; private set; }
        public string MenuText { get; private set; }
        public string MenuDescription { get; private set; }
        public string BitmapFileName { get; private set; }
        public ContextMenuAction Action { get; private set; }
    }
}
