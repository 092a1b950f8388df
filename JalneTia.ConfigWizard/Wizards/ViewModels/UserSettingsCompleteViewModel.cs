using System;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;

namespace JalneTia.ConfigWizard.Wizards.ViewModels
{
    /// <summary>
    /// The step between the last choice and the finished page, never shown: from here on the
    /// wizard is accepted, so the pages persist the account and the exclusions even when the
    /// finished page is closed with the window's close button.
    /// </summary>
    public class UserSettingsCompleteViewModel : PageViewModelBase
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IUserWizardData userWizardData;

        #endregion

        #region Constructor

        public UserSettingsCompleteViewModel(IWizardController wizardController, IUserWizardData userWizardData, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration)
            : base(wizardController, branding, programConfiguration, userConfiguration)
        {
            Logger.Debug("...");

            if (userWizardData == null)
            {
                throw new ArgumentNullException("userWizardData");
            }

            this.userWizardData = userWizardData;
        }

        #endregion

        #region Public Methods

        public override void OnPageActivated()
        {
            this.userWizardData.IsWizardIrrevocablyAccepted = true;
            this.WizardController.ActivateRegularPageByOffset(1);
        }

        #endregion
    }
}
