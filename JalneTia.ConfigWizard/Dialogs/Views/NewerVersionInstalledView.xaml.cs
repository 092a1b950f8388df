/*
 * WPF window code-behind with no logic of its own: the constructor calls InitializeComponent to
 * build the XAML-declared UI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using GalaSoft.MvvmLight.Threading;

using JalneTia.ConfigWizard.Wizards.ViewModels;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class NewerVersionInstalledView : Window
    {
        public NewerVersionInstalledView()
        {
            InitializeComponent();
        }
    }
}
