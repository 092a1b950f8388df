/*
 * Code-behind for a WPF window whose constructor only loads its XAML-defined content; it adds no
 * other behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using JalneTia.ConfigWizard.Wizards.ViewModels;
using JalneTia.ConfigWizard.Wizards.Views;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class BeforeUacView : Window
    {
        public BeforeUacView()
        {
            InitializeComponent();
        }
    }
}
