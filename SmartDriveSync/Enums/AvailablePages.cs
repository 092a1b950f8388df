/*
 * Lists the four content pages the settings window can switch between.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Enums
{
	public enum AvailablePages
	{
		ContentSpacePage,
		ContentUserDataPage,
		ContentSyncFolderSelectionPage,
		ContentInfoPage
	}
}
