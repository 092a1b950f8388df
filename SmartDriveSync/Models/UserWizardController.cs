namespace SmartDriveSync.Models
{
    using System;
    using JalneTia.ConfigWizard;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
    using NLog;
    using SmartDriveSync.Interfaces;

    /// <summary>
    /// Opens the user wizard, or its selective-sync page alone, as a modal dialog. Sync is stopped
    /// while it is open, since the wizard may clear the sync folder and rewrite the exclusions, and
    /// started again when it closes, whatever its result. The wizard is shown only once the
    /// processor reports Stopped, since Stop only asks the running session to end.
    /// </summary>
    public class UserWizardController : IUserWizardController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISettingsViewModelFactory settingsViewModelFactory;
        private readonly IDialogService dialogService;
        private readonly Func<ISyncProcessor> getSyncProcessor;
        private readonly ITimeProvider timeProvider;

        /// <summary>
        /// The processor comes through a Func, since its state listener, the context menu view
        /// model, needs this controller.
        /// </summary>
        public UserWizardController(ISettingsViewModelFactory settingsViewModelFactory, IDialogService dialogService, Func<ISyncProcessor> getSyncProcessor, ITimeProvider timeProvider)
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
            this.getSyncProcessor = getSyncProcessor;
            this.timeProvider = timeProvider;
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
                while (this.getSyncProcessor().State.RunState != RunState.Stopped)
                {
                    this.timeProvider.SleepMilliseconds(100);
                }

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
