// Stand-in for the tray-icon library Hardcodet.Wpf.TaskbarNotification (Hardcodet.NotifyIcon.Wpf),
// which no registry serves. It hands on to the served H.NotifyIcon.Wpf, whose TaskbarIcon does the
// work, and adds the balloon calls the program makes. Not part of the product.
namespace Hardcodet.Wpf.TaskbarNotification
{
    using System.Drawing;
    using H.NotifyIcon.Core;

    /// <summary>
    /// The standard icon of a balloon tip.
    /// </summary>
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// The tray icon; a balloon tip is shown as a notification of the icon.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            this.ShowNotification(title, message, (NotificationIcon)symbol);
        }

        public void ShowBalloonTip(string title, string message, Icon customIcon)
        {
            this.ShowNotification(title, message, NotificationIcon.None, customIcon.Handle);
        }
    }
}
