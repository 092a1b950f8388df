using System.Windows;

namespace JalneTia.ConfigWizard.Wizards.Views
{
    /// <summary>
    /// The window of every wizard; the page templates and the closing command are in the markup.
    /// </summary>
    public partial class WizardView : Window
    {
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
