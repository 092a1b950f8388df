// Stand-in for the tray-icon library Hardcodet.Wpf.TaskbarNotification (Hardcodet.NotifyIcon.Wpf),
// which no registry serves. It hands on to the served H.NotifyIcon.Wpf, whose TaskbarIcon does the
// work, and adds the balloon calls the program makes. Not part of the product.
namespace Hardcodet.Wpf.TaskbarNotification
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using H.NotifyIcon.Core;
    using H.NotifyIcon.Interop;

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

        /// <summary>
        /// H.NotifyIcon takes a custom icon only in the tray's small icon size, which Windows
        /// scaled it to for Hardcodet, so the icon is drawn in that size; the shell keeps a copy.
        /// </summary>
        public void ShowBalloonTip(string title, string message, Icon customIcon)
        {
            using (var bitmap = new Bitmap(customIcon.ToBitmap(), IconUtilities.GetRequiredCustomIconSize(false)))
            {
                IntPtr handle = bitmap.GetHicon();
                this.ShowNotification(title, message, NotificationIcon.None, handle);
                DestroyIcon(handle);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
    }
}
