/*
 * Lists six things a double-click can open: settings, Windows Explorer or several web pages.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Enums
{
	public enum DoubleClickAction
	{
		OpenStorageSettings,
		OpenWindowsExplorer,
		OpenMainWebSite,
		OpenHelpSite,
		OpenAccountSettings,
		OpenBuyMoreSpaceUrl
	}
}
