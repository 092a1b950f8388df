/*
 * WPF window code-behind; its constructor only builds the user interface declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class UpdateInfoView : Window
    {
        public UpdateInfoView()
        {
            InitializeComponent();
        }
    }
}
