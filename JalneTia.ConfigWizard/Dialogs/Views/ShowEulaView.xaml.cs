/*
 * Window code-behind; the constructor only loads its XAML content.
 */
using System.Windows;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class ShowEulaView : Window
    {
        public ShowEulaView()
        {
            InitializeComponent();
        }
    }
}
