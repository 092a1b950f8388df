namespace SmartDriveSync
{
    /// <summary>
    /// The settings window with its four pages, and the tray icon MyTrayIcon with its menu. The
    /// window starts hidden and shows and hides through MainWindowViewModel.IsVisible; closing it
    /// only hides it again.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            this.InitializeComponent();
            // The window has its own close button; the title bar has none.
            Views.NativeMethods.RemoveCloseButtonFromWindow(this);
            // The hidden window is never loaded, so the tray icon is created here; false keeps
            // the process out of efficiency mode, which would run the sync at idle priority.
            this.MyTrayIcon.ForceCreate(false);
        }
    }
}
