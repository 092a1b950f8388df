/*
 * Contract for the user wizard. It opens the wizard fully or only for selective sync, tracks
 * whether it is open, and raises events to start or stop syncing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Interfaces
{
	[SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "eventhandler vs. generic - type args doesn't matter here")]
	public interface IUserWizardController
	{
		event EventHandler<EventArgs> StartSyncEvent;
		event EventHandler<EventArgs> StopSyncEvent;
		bool IsWizardOpen { get; set; }
		void OpenUserWizard();
        void OpenUserWizardOnlySelectiveSync();
    }
}
