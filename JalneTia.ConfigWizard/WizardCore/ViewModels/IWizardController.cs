namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
using System;

/// <summary>
/// Defines an interface to control the behaviour of a wizard. Will be passed to the MVVM-pages, so they can send
/// commands to the controlling wizard.
/// </summary>
public interface IWizardController
{
	#region Methods

	/// <summary>
	/// Gets or sets the action to be executed by wizard controller when the ResultCode changes.
	/// </summary>
	Action<bool> RaiseResultCodeChanged
	{
		// The controller calls this with the wizard result so that its owner can react to it.
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the action to be executed by wizard controller when the current page changes.
	/// </summary>
	Action<IPageViewModel> RaiseCurrentPageChanged
	{
		// This is called with the newly current page, either a regular page or an extra page.
		get;
		set;
	}

	/// <summary>
	/// Adds a regular page to the wizard.
	/// </summary>
	void AddRegularPage(IPageViewModel page);

	/// <summary>
	/// Tell the wizard to activate the regular page at a certain index.
	/// </summary>
	void ActivateRegularPageByOffset(int offset);

	/// <summary>
	/// Tell the wizard to activate an extra page.
	/// </summary>
	void ActivateExtraPage(IPageViewModel page);

	/// <summary>
	/// Tell the wizard to close itself and with which result code.
	/// </summary>
	/// <param name="result">
	/// The result Code.
	/// </param>
	/// <param name="isSilentlyConfirmed">
	/// Is the close silently confirmed or should the wizard controller ask?
	/// </param>
	void StartToCloseWizard(bool result, bool isSilentlyConfirmed);

	/// <summary>
	/// Closes the Wizard.
	/// </summary>
	bool Close(bool result);

	#endregion
}
}
