/*
 * Contract for the tray icon's context menu. It exposes the tray icon, the tooltip, the menu item
 * texts and one ICommand per menu entry for binding. It also raises events so that another
 * component can start or stop syncing, close the application, show settings or the update view,
 * open the wizard or space page, or install extended features.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Windows.Input;

namespace SmartDriveSync.Interfaces
{
	[SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "doesn't matter here")]
	public interface IContextMenuViewModel
	{
		event EventHandler<EventArgs> StartSyncEvent;
		event EventHandler<EventArgs> StopSyncEvent;
		event EventHandler<EventArgs> CloseApplicationEvent;
		event EventHandler<EventArgs> InstallExtendedFeaturesEvent;
        event EventHandler<EventArgs> ShowUpdateViewEvent;
        event EventHandler<EventArgs> OpenUserWizardEvent;
		event EventHandler<EventArgs> ShowSettingsEvent;
		event EventHandler<EventArgs> OpenSpacePageEvent;

		IUserWizardController UserWizardController { get; }
		bool IsActive { get; set; }
		string TrayToolTipText { get; }
		Icon TrayIcon { get; }
		string FeedbackUrl { get; }

		string MenuTextShowStatus { get; }
		string MenuTextShowSettings { get; }
		string MenuTextMoreSpace { get; }
		string MenuTextShowHelp { get; }
		string MenuTextFeedback { get; }
		string MenuTextOpen { get; }
		string MenuTextStartSync { get; }
		string MenuTextStopSync { get; }
		string MenuTextClose { get; }
		string MenuTextUpdateView { get; }

		string MenuTextEnableExtendedFeatures { get; }

		/// <summary>
		/// Settable from outside, unlike the menu texts, so the extended-features item can be shown
		/// or hidden at run time.
		/// </summary>
		bool ShouldShowExtendedFeatureMenuItem { get; set; }

		ICommand CommandDoubleClick { get; }
		ICommand CommandShowSettings { get; }
		ICommand CommandMoreSpace { get; }
		ICommand CommandHelp { get; }
		ICommand CommandFeedback { get; }
		ICommand CommandClose { get; }
		ICommand CommandOpen { get; }
		ICommand CommandStartSync { get; }
		ICommand CommandStopSync { get; }
		ICommand CommandEnableExtendedFeatures { get; }
		ICommand CommandShowUpdateView { get; }
	}
}
