/*
 * Contract for installing, updating and uninstalling the application, and for installing,
 * reference-counting and checking the need for extended features.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Interfaces
{
	public interface IInstallationManager
	{
		void Install();
		void Update();
		void UnInstall();
		void InstallExtendedFeatures(bool limitGuidelineDisplay);
		void AddRefCountingForExtendedFeatures();
		bool IsExtendedFeaturesInstallationRequired();
        void ShowUpdateGuidelineView(bool withLimit);
	}
}
