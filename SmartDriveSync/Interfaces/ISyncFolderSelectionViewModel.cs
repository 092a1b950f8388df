/*
 * Contract for the sync folder selection page: title, info and button texts, and a command that
 * opens the wizard.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Input;

namespace SmartDriveSync.Interfaces
{
	public interface ISyncFolderSelectionViewModel
	{
		string SyncFolderSelectionInfoText { get; }
		string ButtonChangeWizard { get; }
		string SyncFolderSelectionTitel { get; }
		string SyncFolderSelectionText { get; }

		ICommand CommandOpenWizard { get; }
	}
}
