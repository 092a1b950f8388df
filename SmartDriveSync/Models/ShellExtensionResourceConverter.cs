/*
 * Maps a shell context-menu action to the menu item shown for it, filled from branding values.
 * EnableFolderSharing is the only action handled. Its verb, text and description come from
 * branding keys, and its bitmap path is the application's running directory followed by a branded
 * file name. Any other action throws ArgumentException, and the constructor rejects null
 * dependencies.
 */
using System;
using SharedCode.Interfaces;
using JalneTia.PcSync.Logic.ShellExtension;
using JalneTia.PcSync.Logic.ShellExtension.Contracts;

namespace SmartDriveSync.Models
{
    public class ShellExtensionResourceConverter : IShellExtensionResourceConverter
    {
        private readonly IBranding branding;
        private readonly IApplication application;

        public ShellExtensionResourceConverter(IBranding branding, IApplication application)
        {
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            this.branding = branding;
            this.application = application;
        }

        public IContextMenuItem GetContextMenuItem(ContextMenuAction contextMenuAction, bool isEnabled)
        {
            if (contextMenuAction == ContextMenuAction.EnableFolderSharing)
            {
                // The bitmap path is joined by plain concatenation, so it is well formed only if
                // RunningDirPath ends with a directory separator.
                return new ContextMenuItem(
                    isEnabled,
                    false,
                    this.branding.GetBrandingValue<string>("ExplorerContextMenuEntryCreateLinkVerb"),
                    this.branding.GetBrandingValue<string>("ExplorerContextMenuEntryCreateLinkText"),
                    this.branding.GetBrandingValue<string>("ExplorerContextMenuEntryCreateLinkDescription"),
                    this.application.RunningDirPath + this.branding.GetBrandingValue<string>("ExplorerContextMenuEntryCreateLinkBitmapFilename"),
                    ContextMenuAction.EnableFolderSharing);
            }

            // Reached for every action other than EnableFolderSharing; supporting another action
            // means adding a branch above.
            throw new ArgumentException("missing conversion rule", "contextMenuAction");
        }
    }
}
