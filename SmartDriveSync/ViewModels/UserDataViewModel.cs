namespace SmartDriveSync.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using NLog;
    using SharedCode.Interfaces;
    using SmartDriveSync.Interfaces;
    using JalneTia.ConfigWizard;

    /// <summary>
    /// ViewModel for the UserData page.
    /// </summary>
    public class UserDataViewModel : IUserDataViewModel, INotifyPropertyChanged
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBranding branding;

        private readonly IUserConfiguration userConfiguration;

        private readonly IProgramConfiguration programConfiguration;

        private readonly IUserWizardController userWizardController;

        private readonly IDialogService dialogService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDataViewModel"/> class.
        /// </summary>
        /// <param name="branding">The branding interface.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="programConfiguration">The program configuration.</param>
        /// <param name="userWizardController">The user wizard controller.</param>
        /// <param name="dialogService">The dialog service.</param>
        public UserDataViewModel(IBranding branding, IUserConfiguration userConfiguration, IProgramConfiguration programConfiguration, IUserWizardController userWizardController, IDialogService dialogService)
        {
            // All five dependencies are required. A null one fails construction with its parameter
            // name.
            this.branding = branding ?? throw new ArgumentNullException(nameof(branding));
            this.userConfiguration = userConfiguration ?? throw new ArgumentNullException(nameof(userConfiguration));
            this.programConfiguration = programConfiguration ?? throw new ArgumentNullException(nameof(programConfiguration));
            this.userWizardController = userWizardController ?? throw new ArgumentNullException(nameof(userWizardController));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        /// <summary>
        /// Occurs when propertyvalue changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the account data.
        /// </summary>
        public string AccountData
        {
            get { return this.branding.GetBrandingValue<string>("AccountData"); }
        }

        /// <summary>
        /// Gets the text for changing the user for the account section.
        /// </summary>
        public string ChangeUser
        {
            get { return this.branding.GetBrandingValue<string>("ChangeUser"); }
        }

        /// <summary>
        /// Gets the text for the username
        /// </summary>
        public string AccountNameField
        {
            get { return this.branding.GetBrandingValue<string>("AccountNameField"); }
        }

        /// <summary>
        /// Gets the text for the autostart checkbox.
        /// </summary>
        public string CheckBoxAutoStart
        {
            get { return this.branding.GetBrandingValue<string>("CheckBoxAutoStart"); }
        }

        /// <summary>
        /// Gets the change account text.
        /// </summary>
        public string ChangeAccountText
        {
            get { return this.branding.GetBrandingValue<string>("ChangeAccountText"); }
        }

        /// <summary>
        /// Gets the text of the common settings group.
        /// </summary>
        public string CommonSettings
        {
            get { return this.branding.GetBrandingValue<string>("CommonSettings"); }
        }

        /// <summary>
        /// Gets the username
        /// </summary>
        public string UserName
        {
            // In WPF access text a single underscore marks the access key and is not shown.
            // Doubling each one makes a name like a_b display as written.
            get { return this.userConfiguration.UserName.Replace("_", "__"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [autostart is checked].
        /// </summary>
        public bool AutoStartIsChecked
        {
            get
            {
                return this.programConfiguration.AutoStart;
            }

            set
            {
                // The value goes straight to the program configuration and the getter reads it
                // back from there, so this view model keeps no copy.
                this.programConfiguration.AutoStart = value;
                this.OnPropertyChanged("AutoStartIsChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether send crash reports is enabled.
        /// </summary>
        public bool IsSendErrorReportEnabled
        {
            get
            {
                return this.programConfiguration.SendErrorReport;
            }

            set
            {
                this.programConfiguration.SendErrorReport = value;
                this.OnPropertyChanged("IsSendErrorReportEnabled");
                // Runs on every set, including one that writes the same value again, so each write
                // shows the restart message once.
                this.ShowRestartRequiredMessageBox();
            }
        }

        /// <summary>
        /// Gets the text for the send crash reports check box.
        /// </summary>
        public string SendErrorReportCheckBoxText
        {
            get { return this.branding.GetBrandingValue<string>("SendErrorReportCheckBoxText"); }
        }

        /// <summary>
        /// Gets the warning image with warning triangle.
        /// </summary>
        public ImageSource SendErrorReportWarningImage
        {
            get { return this.branding.GetBrandingValue<ImageSource>("config_warning"); }
        }

        /// <summary>
        /// Gets the warning text.
        /// </summary>
        public string SendErrorReportWarningText
        {
            get { return this.branding.GetBrandingValue<string>("SendErrorReportWarningText"); }
        }

        /// <summary>
        /// Gets the command for changing the account.
        /// </summary>
        public ICommand CmdChangeAccount
        {
            get { return new SimpleCommand(x => this.ClickChangeAccount()); }
        }

        /// <summary>
        /// Opens wizard to configure user.
        /// </summary>
        public void OpenWizard()
        {
            Logger.Info("+++");
            this.userWizardController.OpenUserWizard();
            // Raised after the wizard call returns, so the binding reads UserName again and shows
            // any account changed there.
            this.OnPropertyChanged("UserName");
            Logger.Info("---");
        }

        /// <summary>
        /// Called when [click change account].
        /// </summary>
        private void ClickChangeAccount()
        {
            Logger.Info("+++");
            this.OpenWizard();
            Logger.Info("---");
        }

        /// <summary>
        /// Notifies that the value of the mentioned property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shows the restart required message box.
        /// Uses a timer to prevent conflicts with radio buttons updates.
        /// </summary>
        private void ShowRestartRequiredMessageBox()
        {
            // The dialog is deferred to a later dispatcher pass instead of being shown inside the
            // property setter, which runs during the binding update.
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(10)
            };

            timer.Start();
            // Ticks run on the dispatcher of the creating thread. When this is called from the UI
            // thread, no tick can run before this method returns, so attaching the handler after
            // Start is enough.
            timer.Tick += (sender, args) =>
            {
                // Stopped before the dialog opens. A modal message box runs a nested message loop,
                // and a running timer would tick again and open another box.
                timer.Stop();
                this.dialogService.ShowMessageBox(this.branding.GetBrandingValue<string>("SendErrorReportChangedDialogText"), this.branding.GetBrandingValue<string>("SendErrorReportChangedDialogCaption"), MessageBoxButton.OK);
            };
        }
    }
}
