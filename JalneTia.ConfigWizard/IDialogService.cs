/*
 * Declares showing a popup for a view model or a new-able type, and message boxes.
 */
namespace JalneTia.ConfigWizard
{
	using System.Windows;

	public interface IDialogService
	{
		bool ShowPopupDialog(object viewModel);

		bool ShowPopupDialog<T>() where T : new();

		MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton messageBoxButton);
	}
}
