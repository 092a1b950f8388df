/*
 * Contract for the main settings window. It holds a selection flag for each tab, the texts, icon,
 * visibility and enabled state, and the current page as an AvailablePages value. Its methods open
 * the space page, bring the window forward and refresh the space tab.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SmartDriveSync.Enums;

namespace SmartDriveSync.Interfaces
{
	public interface IMainWindowViewModel
	{
		bool TabAccountIsSelected { get; set; }
		bool TabSpaceIsSelected { get; set; }
		bool TabSyncFolderSelectionIsSelected { get; set; }
		bool TabInfoIsSelected { get; set; }

		Visibility TabSpaceVisibility { get; set; }

		string TextSettings { get; }
		string StorageQuota { get; }
		string SyncFolderSelectionText { get; }
		string InfoBoxText { get; }

		bool IsEnabled { get; set; }

		ImageSource ApplicationIcon { get; }
		Visibility IsVisible { get; set; }
		string ApplicationName { get; }

		ICommand CmdClosing { get; }
		string CloseButtonText { get; }
		AvailablePages ViewState { get; }

		void OpenSpacePage();
		/// <summary>
		/// The signature matches a window Closing handler, so closing can be cancelled through
		/// e.Cancel.
		/// </summary>
		void CmdClose(object sender, CancelEventArgs e);
		void MainWindowToForeground();
	    void UpdateSpaceTab();
	}
}
