/*
 * Error page that ends a wizard. Its headline, message texts and Accept caption are set by the
 * code that creates it, as InstallProgressPageViewModel does after a failed install. Accepting it
 * closes the wizard with a false result.
 */
using System.Windows;
using System.Windows.Media;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class FinalErrorPageViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor

        public FinalErrorPageViewModel(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userconfiguration)
            : base(wizardController, branding, programConfiguration, userconfiguration)
        {
            Logger.Debug("...");
            // Accept is the only command this page shows.
            this.AcceptCommandVisibility = Visibility.Visible;
        }

        #endregion

        #region Public Properties

        public string HeadlineText
        {
            get;
            set;
        }

        public string MessageHeadlineText
        {
            get;
            set;
        }

        public string MessageBodyText
        {
            get;
            set;
        }

        /// <summary>
        /// Read from branding on each access instead of being stored.
        /// </summary>
        public ImageSource MessageImage
        {
            get
            {
                return this.Branding.GetBrandingValue<ImageSource>("config_error");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Closing this page never asks for confirmation.
        /// </summary>
        public override bool ConfirmToClose()
        {
            return true;
        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteCommandAccept()
        {
            return true;
        }

        protected override void OnCommandAcceptExecuted()
        {
            // The first argument is false, unlike the (true, true) that the progress page passes
            // after a successful install.
            this.WizardController.StartToCloseWizard(false, true);
        }

        #endregion
    }
}
