/*
 * Hides a WPF window's system menu, and with it the title-bar close button, by clearing WS_SYSMENU
 * from the native window style once the window's handle exists.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartDriveSync.Views
{
    internal class NativeMethods
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        internal static void RemoveCloseButtonFromWindow(System.Windows.Window window)
        {
            // The native handle does not exist until SourceInitialized, so the style change is
            // deferred to that event.
            window.SourceInitialized +=
                (sender, args) => { WindowSourceInitialized(window); };
        }

        private static void WindowSourceInitialized(System.Windows.Window window)
        {
            var hWnd = new System.Windows.Interop.WindowInteropHelper(window);
            var windowstyleValue = GetWindowLong(hWnd.Handle, GWL_STYLE);
            // ANDing with the complement clears only the system-menu bit and keeps every other
            // style bit.
            SetWindowLong(hWnd.Handle, GWL_STYLE, windowstyleValue & ~WS_SYSMENU);
        }
    }
}
