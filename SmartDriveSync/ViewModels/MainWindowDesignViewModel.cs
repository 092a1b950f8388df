/*
 * Implements the main window view model interface with fixed values and no services, so it can be
 * created without dependencies. The texts are constant strings, and the view state always names
 * the user data page. The settable properties only store what is assigned, and the four methods
 * have empty bodies.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SmartDriveSync.Enums;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.ViewModels
{
    public class MainWindowDesignViewModel : IMainWindowViewModel
    {
        public ICommand CmdClosing
        {
            // Every get returns a new command built with a null action.
            get { return new SimpleCommand(null); }
        }

        public string CloseButtonText
        {
            get { return "Close"; }
        }

        public AvailablePages ViewState
        {
            // This property always reports the user data page, so a view bound to ViewState shows
            // that page.
            get { return AvailablePages.ContentUserDataPage; }
        }

        /// <summary>
        /// Unset Visibility auto-properties start as Visible, because Visible is the enum's zero
        /// value.
        /// </summary>
        public Visibility TabSyncFolderSelectionVisibility { get; set; }

        public Visibility TabSpaceVisibility { get; set; }

        public string AccountData
        {
            get { return "Account"; }
        }

        public string TextSettings
        {
            get { return "Einstellungen"; }
        }

        public string StorageQuota
        {
            get { return "Storage"; }
        }

        public string SyncFolderSelectionText
        {
            get { return "SyncFolderSelection"; }
        }

        public string InfoBoxText
        {
            get { return "About"; }
        }

        public Visibility IsVisible { get; set; }

        public string ApplicationName
        {
            get { return "Test"; }
        }

        /// <summary>
        /// The bool auto-properties start false until something sets them.
        /// </summary>
        public bool TabAccountIsSelected { get; set; }

        public bool TabSpaceIsSelected { get; set; }

        public bool TabSyncFolderSelectionIsSelected { get; set; }

        public bool TabInfoIsSelected { get; set; }

        public bool IsEnabled { get; set; }

        public ImageSource ApplicationIcon
        {
            // No icon is supplied, and the getter returns null.
            get { return null; }
        }

        /// <summary>
        /// These interface methods have empty bodies, so calls to them have no effect.
        /// </summary>
        public void OpenSpacePage()
        {
        }

        public void CmdClose(object sender, CancelEventArgs e)
        {
        }

        public void MainWindowToForeground()
        {
        }

        public void UpdateSpaceTab()
        {
        }
    }
}
