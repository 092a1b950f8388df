namespace JalneTia.ConfigWizard
{
	using SharedCode;

	using JalneTia.ConfigWizard.Wizards.Models;
	using JalneTia.ConfigWizard.Wizards.ViewModels;

	/// <summary>
	/// Defines a ViewModel factory for settings ViewModels.
	/// </summary>
	public interface ISettingsViewModelFactory
	{
		/// <summary>
		/// This returns the view model for the full user wizard.
		/// </summary>
		UserWizardViewModel GetUserWizardViewModel();

		/// <summary>
		/// This returns the variant of the user wizard that contains only selective sync.
		/// </summary>
		UserWizardOnlySelectiveSyncViewModel GetUserWizardOnlySelectiveSyncViewModel();
	}
}
