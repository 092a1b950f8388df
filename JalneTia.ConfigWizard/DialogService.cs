/*
 * Maps a view model's runtime type to a matching WPF window, binds the view model as the window's
 * DataContext and shows it modally. It returns true only when the dialog itself reports true.
 * Windows for the user wizards are attached to the application's main window when it is visible,
 * and the EULA and confirm-to-quit dialogs are owned by the first open WizardView. The generic
 * overload builds the view model with its parameterless constructor, and message boxes are passed
 * straight to the platform MessageBox.
 */
namespace JalneTia.ConfigWizard
{
    using System.Linq;
    using System.Windows;

    using NLog;

    using JalneTia.ConfigWizard.Dialogs.ViewModels;
    using JalneTia.ConfigWizard.Wizards.ViewModels;
    using JalneTia.ConfigWizard.Wizards.Views;

    /// <summary>
    /// Verwaltet die Popupdialoge.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Zeigt ein modales MessageboxDialog an.
        /// </summary>
        /// <param name="viewModel">Das ViewModel für den jeweiligen View.</param>
        public bool ShowPopupDialog(object viewModel)
        {
            Window view;
            // The type tests run in this order and the first match wins; a view model of any other
            // type logs an error and returns false without opening a window.
            if (viewModel is QuitSetupDueToRunningAppViewModel)
            {
                Logger.Debug("QuitSetupDueToRunningApp");
                view = new Dialogs.Views.QuitSetupDueToRunningAppView();
            }
            else if (viewModel is NewerVersionInstalledViewModel)
            {
                Logger.Debug("NewerVersionInstalled");
                view = new Dialogs.Views.NewerVersionInstalledView();
            }
            else if (viewModel is InstallWizardViewModel)
            {
                Logger.Debug("InstallWizard");
                view = new WizardView { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            }
            else if (viewModel is UserWizardViewModel)
            {
                Logger.Debug("UserWizard");
                // GetMainWindow yields null for a missing or hidden main window, and in that case
                // the wizard centers on the screen instead of on its owner.
                var owner = GetMainWindow();

                view = new WizardView
                {
                    Owner = owner,
                    Topmost = true,
                    WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                };
            }
            else if (viewModel is UserWizardOnlySelectiveSyncViewModel)
            {
                Logger.Debug("UserWizardOnlySelectiveSync");
                var owner = GetMainWindow();

                view = new WizardView
                {
                    Owner = owner,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                };
            }
            else if (viewModel is ShowEulaViewModel)
            {
                Logger.Debug("ShowEula");
                // The owner is the first open WizardView, or null when no wizard window is open.
                var owner = GetWizardViewWindow();

                view = new JalneTia.ConfigWizard.Dialogs.Views.ShowEulaView
                {
                    Owner = owner,
                };
            }
            else if (viewModel is WhatsNewViewModel)
            {
                Logger.Debug("WhatsNew");
                view = new JalneTia.ConfigWizard.Dialogs.Views.WhatsNewView();
            }
            else if (viewModel is BeforeUacViewModel)
            {
                Logger.Debug("BeforeUac");
                view = new Dialogs.Views.BeforeUacView();
            }
            else if (viewModel is ConfirmToQuitViewModel)
            {
                Logger.Debug("ConfirmToQuit");
                var owner = GetWizardViewWindow();

                view = new Dialogs.Views.ConfirmToQuitView
                {
                    Owner = owner,
                };
            }
            else if (viewModel is UpdateInfoViewModel)
            {
                Logger.Debug("UpdateInfo");
                view = new Dialogs.Views.UpdateInfoView();
            }
            else
            {
                Logger.Error("Unknown dialog type");
                return false;
            }

            // DataContext has to be set before ShowDialog, because ShowDialog blocks until the
            // window closes.
            view.DataContext = viewModel;
            var result = view.ShowDialog();
            // ShowDialog returns a nullable bool, so null and false both end in false here and
            // only an explicit true gives true.
            if (result.HasValue && result == true)
            {
                return result.HasValue;
            }

            return false;
        }

        /// <summary>
        /// The new instance goes through the same type chain, so a type not listed there just logs
        /// the error and returns false.
        /// </summary>
        public bool ShowPopupDialog<T>()
            where T : new()
        {
            return this.ShowPopupDialog(new T());
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton messageBoxButton)
        {
            return MessageBox.Show(messageBoxText, caption, messageBoxButton);
        }

        private static Window GetMainWindow()
        {
            var mainWindow = Application.Current.MainWindow;
            // A main window that exists but is not visible is treated as absent, so no dialog is
            // placed over an invisible owner.
            if (mainWindow == null || !mainWindow.IsVisible)
            {
                return null;
            }

            return mainWindow;
        }

        private static Window GetWizardViewWindow()
        {
            // If several WizardView windows are open, the first one in the application's window
            // collection is used.
            return Application.Current.Windows.OfType<WizardView>().Cast<Window>().FirstOrDefault();
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
