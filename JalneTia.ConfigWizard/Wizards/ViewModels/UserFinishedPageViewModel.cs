/*
 * Last page of the user wizard. It shows a branding headline, intro text and image, and tracks its
 * activation for the current user. Its Accept button closes the wizard with a true result, and
 * closing the window from this page needs no confirmation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    public class UserFinishedPageViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITrackingService trackingService;
        /// <summary>
        /// Read only to identify the user in the tracking call.
        /// </summary>
        private readonly IUserWizardData userWizardData;
        #endregion


        public UserFinishedPageViewModel(IWizardController wizardController, IUserWizardData userWizardData, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, ITrackingService trackingService)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("...");

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            if (userWizardData == null)
            {
                throw new ArgumentNullException("userWizardData");
            }

            this.trackingService = trackingService;
            this.userWizardData = userWizardData;

            // Accept is the only command shown; no Cancel caption or visibility is set here.
            this.AcceptCommandContent = this.Branding.GetBrandingValue<string>("ConfigOkayCommandContent");
            this.AcceptCommandVisibility = Visibility.Visible;
        }

        #region Public Properties

        public string HeadlineText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserFinishedHeadlineText"); }
        }

        public string IntroText
        {
            get { return this.Branding.GetBrandingValue<string>("ConfigUserFinishedIntroText"); }
        }

        public ImageSource FinishedImage
        {
            get { return this.Branding.GetBrandingValue<ImageSource>("config_finished"); }
        }

        #endregion

        #region Public Methods

        public override bool ConfirmToClose()
        {
            // Closing never prompts on this page, since setup is already finished.
            return true;
        }

        public override void OnPageActivated()
        {
            // By this point the hashed id has been set, if the credentials check on the login page
            // succeeded.
            this.trackingService.TrackEventForUser("pi.setup.finish.index", null, this.userWizardData.UserName, this.userWizardData.HashedUasAccountId);
        }

        #endregion

        #region Protected Methods

        protected override bool CanExecuteCommandAccept()
        {
            return true;
        }

        protected override void OnCommandAcceptExecuted()
        {
            // The same (true, true) arguments the install progress page passes after a successful
            // install.
            this.WizardController.StartToCloseWizard(true, true);
        }

        #endregion
    }
}
