/*
 * Shows tray balloon notifications through the TaskbarIcon property, which must be assigned before
 * any method here is called. A balloon can carry a click action: ShowBalloonTipWithClickAction
 * stores it and subscribes to the icon's click and close events. Whichever event fires first
 * clears the stored action and unsubscribes both handlers, so closing the balloon without a click
 * discards the action. When a custom icon is passed, it replaces the standard BalloonIcon.
 */
using System;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using SmartDriveSync.Interfaces;
using BalloonIcon = Hardcodet.Wpf.TaskbarNotification.BalloonIcon;

namespace SmartDriveSync.ViewModels
{
    public class BalloonViewModel : IBalloonViewModel
    {
        private Action balloonTipClickedAction;

        public TaskbarIcon TaskbarIcon { get; set; }

        /// <summary>
        /// Attaches no click handling of its own; a non-null balloonCustomIcon takes precedence
        /// over balloonIcon.
        /// </summary>
        public void ShowBalloonTip(string titleText, string balloonText, BalloonIcon balloonIcon, System.Drawing.Icon balloonCustomIcon = null)
        {
            if (balloonCustomIcon != null)
                TaskbarIcon.ShowBalloonTip(titleText, balloonText, balloonCustomIcon);
            else
                TaskbarIcon.ShowBalloonTip(titleText, balloonText, balloonIcon);
        }

        public void ShowBalloonTipWithClickAction(Action action, string titleText, string balloonText, BalloonIcon balloonIcon, System.Drawing.Icon balloonCustomIcon = null)
        {
            // The action is stored before subscribing, so the handlers always find it set.
            balloonTipClickedAction = action;
            AddBalloonTipHandlers();
            
            if (balloonCustomIcon != null)
                TaskbarIcon.ShowBalloonTip(titleText, balloonText, balloonCustomIcon);
            else
                TaskbarIcon.ShowBalloonTip(titleText, balloonText, balloonIcon);
        }

        private void AddBalloonTipHandlers()
        {
            TaskbarIcon.TrayBalloonTipClicked += TrayBalloonTipClicked;
            TaskbarIcon.TrayBalloonTipClosed += TrayBalloonTipClosed;
        }

        private void RemoveBalloonTipHandlers()
        {
            TaskbarIcon.TrayBalloonTipClicked -= TrayBalloonTipClicked;
            TaskbarIcon.TrayBalloonTipClosed -= TrayBalloonTipClosed;
        }

        private void TrayBalloonTipClicked(object sender, RoutedEventArgs e)
        {
            // Copying and clearing the field before invoking it means a second event delivery
            // finds null and does nothing.
            var tempAction = balloonTipClickedAction;
            balloonTipClickedAction = null;
            RemoveBalloonTipHandlers();
            if(tempAction != null)
                tempAction();
        }

        private void TrayBalloonTipClosed(object sender, RoutedEventArgs e)
        {
            // Closing without a click drops the action so it cannot run later.
            balloonTipClickedAction = null;
            RemoveBalloonTipHandlers();
        }
    }
}
