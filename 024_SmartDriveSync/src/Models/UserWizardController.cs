namespace SmartDriveSync.Models
{
    using System;
    using JalneTia.ConfigWizard;
    using NLog;
    using SmartDriveSync.Interfaces;

    /// <summary>
    /// Opens the user wizard, or its selective-sync page alone, as a modal dialog. Sync is stopped
    /// while it is open, since the wizard may clear the sync folder and rewrite the exclusions, and
    /// started again when it closes, whatever its result.
    /// </summary>
    public class UserWizardController : IUserWizardController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISettingsViewModelFactory settingsViewModelFactory;
        private readonly IDialogService dialogService;

        public UserWizardController(ISettingsViewModelFactory settingsViewModelFactory, IDialogService dialogService)
        {
            if (settingsViewModelFactory == null)
            {
                throw new ArgumentNullException("settingsViewModelFactory");
            }

            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            this.settingsViewModelFactory = settingsViewModelFactory;
            this.dialogService = dialogService;
        }

        public event EventHandler<EventArgs> StartSyncEvent;

        public event EventHandler<EventArgs> StopSyncEvent;

        public bool IsWizardOpen { get; set; }

        public void OpenUserWizard()
        {
            this.ShowWizard(this.settingsViewModelFactory.GetUserWizardViewModel);
        }

        public void OpenUserWizardOnlySelectiveSync()
        {
            this.ShowWizard(this.settingsViewModelFactory.GetUserWizardOnlySelectiveSyncViewModel);
        }

        /// <summary>
        /// Does nothing while a wizard is open, so a second one is never shown.
        /// </summary>
        private void ShowWizard(Func<object> createWizardViewModel)
        {
            if (this.IsWizardOpen)
            {
                Logger.Debug("wizard already open");
                return;
            }

            this.IsWizardOpen = true;
            try
            {
                this.StopSyncEvent?.Invoke(this, EventArgs.Empty);
                this.dialogService.ShowPopupDialog(createWizardViewModel());
                this.StartSyncEvent?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                this.IsWizardOpen = false;
            }
        }
    }
}
