/*
 * Window code-behind with no behavior beyond its constructor loading the XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JalneTia.ConfigWizard.Dialogs.Views
{
    public partial class WhatsNewView : Window
    {
        public WhatsNewView()
        {
            InitializeComponent();
        }
    }
}
