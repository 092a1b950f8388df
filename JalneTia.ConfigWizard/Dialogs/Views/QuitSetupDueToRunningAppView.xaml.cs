/*
 * Window code-behind whose constructor only loads the XAML-defined content.
 */
using System.Windows;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class QuitSetupDueToRunningAppView : Window
    {
        public QuitSetupDueToRunningAppView()
        {
            InitializeComponent();
        }
    }
}
