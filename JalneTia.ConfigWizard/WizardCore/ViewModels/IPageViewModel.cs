namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
	using System.Windows;

	using GalaSoft.MvvmLight.Command;

	/// <summary>
	/// Interface for all ViewModels of a Wizard pages. Defines the common and optional things between all the pages and there
	/// ViewModel.
	/// </summary>
	public interface IPageViewModel
	{
		#region Skip Button

		/// <summary>
		/// Gets the ICommand to skip the current page.
		/// </summary>
		RelayCommand SkipCommand
		{
			// There is no setter, so the command is fixed by the page. Only its text and
			// visibility can be changed.
			get;
		}

		/// <summary>
		/// Gets the content for the Skip Button of the Wizard Window.
		/// </summary>
		string SkipCommandContent
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the visibility of the Skip Button.
		/// </summary>
		Visibility SkipCommandVisibility
		{
			get;
			set;
		}

		#endregion

		#region Cancel Button

		/// <summary>
		/// Gets the ICommand to go one page back.
		/// </summary>
		RelayCommand CancelCommand
		{
			// The summary says this goes back a page, but the button is labelled Cancel. Check the
			// page's own implementation before relying on either meaning.
			get;
		}

		/// <summary>
		/// Gets the content for the Cancel Button of the Wizard Window.
		/// </summary>
		string CancelCommandContent
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the visibility of the Cancel Button.
		/// </summary>
		Visibility CancelCommandVisibility
	   {
		   get;
		   set;
	   }

		#endregion

		#region Accept Button

		/// <summary>
		/// Gets the ICommand to go one page forward.
		/// </summary>
		RelayCommand AcceptCommand
		{
			get;
		}

		/// <summary>
		/// Gets the content for the Accept Button of the Wizard Window.
		/// </summary>
		string AcceptCommandContent
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the visibility of the Accept Button.
		/// </summary>
		Visibility AcceptCommandVisibility
		{
			get;
			set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Is the page OK with being closed without confirmation. Since a page or the Wizard may be complete, such a close can be silent, otherwise a confirmation dialog is shown. 
		/// </summary>
		bool ConfirmToClose();

		/// <summary>
		/// Signal the page that the Wizard is closed.
		/// </summary>
		void OnWizardClosed(bool result);

		/// <summary>
		/// Signal the page that the Page-Activation is starting.
		/// </summary>
		void OnPageActivating();

		/// <summary>
		/// Signal the page that the Page-Activation is completed.
		/// </summary>
		void OnPageActivated();

		/// <summary>
		/// Signal the page that the Page-Deactivation is starting.
		/// </summary>
		void OnPageDeactivating();

		/// <summary>
		/// Signal the page that the Page-Deactivation is completed.
		/// </summary>
		void OnPageDeactivated();

		#endregion
	}
}
