/*
 * WPF window code-behind; the constructor just loads the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class ConfirmToQuitView : Window
    {
        public ConfirmToQuitView()
        {
            InitializeComponent();
        }
    }
}
