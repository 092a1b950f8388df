/*
 * Names the installation and start-up states, such as installing, updating or first run.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Enums
{
	public enum InstallationState
	{
		IsInstalling,
			
		IsUpdating,

		IsUninstalling,

		IsInstalled,

		IsAutoStart,

		IsFirstRun
	}
}
