namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// This is the window-level view model that hosts the current wizard page.
	/// </summary>
	public interface IWizardViewModel
	{
		/// <summary>
		/// Gets the dialog result.
		/// </summary>
		bool? DialogResult
		{
			// This stays null while the wizard is still open.
			get;
		}

		/// <summary>
		/// Gets the current page.
		/// </summary>
		IPageViewModel CurrentPage
		{
			get;
		}

		/// <summary>
		/// Gets the Wizard Window Close Command.
		/// </summary>
		ICommand WizardCloseCommand
		{
			get;
		}

		/// <summary>
		/// Gets the Wizard Window ClosingCommand.
		/// </summary>
		ICommand WizardClosingCommand
		{
			// Closing fires before the window closes, so a close can still be intercepted at that
			// point. Close fires after it has closed.
			get;
		}

		/// <summary>
		/// Gets the wizard icon.
		/// </summary>
		ImageSource WizardIcon
		{
			get;
		}

		/// <summary>
		/// Gets the wizard title.
		/// </summary>
		string WizardTitle
		{
			get;
		}
	}
}
