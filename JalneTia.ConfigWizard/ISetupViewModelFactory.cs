namespace JalneTia.ConfigWizard
{
#region Using Directives

using JalneTia.ConfigWizard.Dialogs.ViewModels;

using Wizards.ViewModels;

#endregion

/// <summary>
/// Defines a ViewModel factory for setup stuff ViewModels. Most of the setup ViewModels are singletons.
/// </summary>
public interface ISetupViewModelFactory
{
	/// <summary>
	/// Gets the new version installed view model.
	/// </summary>
	NewerVersionInstalledViewModel GetNewerVersionInstalledViewModel();

	/// <summary>
	/// Gets the quit setup due to running app view model.
	/// </summary>
	QuitSetupDueToRunningAppViewModel GetQuitSetupDueToRunningAppViewModel();

	/// <summary>
	/// Gets the what's new view model.
	/// </summary>
	WhatsNewViewModel GetWhatsNewViewModel();

	/// <summary>
	/// Gets the install wizard view model.
	/// </summary>
	InstallWizardViewModel GetInstallWizardViewModel();

	/// <summary>
	/// Gets the before uac view model.
	/// </summary>
	BeforeUacViewModel GetBeforeUacViewModel();

	/// <summary>
	/// Gets the update info view model.
	/// </summary>
	UpdateInfoViewModel GetUpdateInfoViewModel();
}
}
