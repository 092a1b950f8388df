/*
 * Contract for showing taskbar balloon tips through a TaskbarIcon, optionally with a custom icon.
 * The second method also takes an action which, going by its name, belongs to a click on the
 * balloon.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using Hardcodet.Wpf.TaskbarNotification;

namespace SmartDriveSync.Interfaces
{
	public interface IBalloonViewModel
	{
		TaskbarIcon TaskbarIcon { get; set; }

		void ShowBalloonTip(string titleText, string balloonText, BalloonIcon balloonIcon, Icon balloonCustomIcon = null);

		void ShowBalloonTipWithClickAction(Action action, string titleText, string balloonText, BalloonIcon balloonIcon, Icon balloonCustomIcon = null);
	}
}
