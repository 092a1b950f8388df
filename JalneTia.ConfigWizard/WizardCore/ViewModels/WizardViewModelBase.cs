namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Media;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using NLog;

    using SharedCode.Interfaces;

    /// <summary>
    /// The wizard view model.
    /// </summary>
    public abstract class WizardViewModelBase : ObservableObject, IWizardViewModel
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private bool? dialogResult;

        private IPageViewModel currentPage;

        private ImageSource wizardIcon;

        private string wizardTitle;

        private ImageSource topLogo;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardViewModelBase"/> class.
        /// </summary>
        /// <param name="wizardController">
        /// The wizardController.
        /// </param>
        /// <param name="branding">
        /// The branding instance.
        /// </param>
        /// <param name="programConfiguration">
        /// The program Configuration.
        /// </param>
        /// <param name="userConfiguration">
        /// The user Configuration.
        /// </param>
        protected WizardViewModelBase(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration)
        {
            Logger.Debug("...");
            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            this.Branding = branding;
            this.ProgramConfiguration = programConfiguration;
            this.UserConfiguration = userConfiguration;

            this.WizardController = wizardController;
            // The controller keeps one callback of each kind, so constructing a second view model
            // on the same controller replaces this one's.
            this.WizardController.RaiseCurrentPageChanged = this.OnCurrentPageChanged;
            this.WizardController.RaiseResultCodeChanged = this.OnResultCodeChanged;
            // Closing through the command reports a false result and still asks the current page
            // to confirm.
            this.WizardCloseCommand = new RelayCommand(this.OnCommandWizardCloseExecuted);
            this.WizardClosingCommand = new RelayCommand<CancelEventArgs>(this.OnCommandWizardClosingExecuted);
        }



        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        /// <value>
        /// The dialog result.
        /// </value>
        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }

            private set
            {
                // Setting DialogResult raises the change that a view binding can use to close the
                // window.
                this.Set(() => this.DialogResult, ref this.dialogResult, value);
            }
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <value>
        /// The current page.
        /// </value>
        public IPageViewModel CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            private set
            {
                this.Set(() => this.CurrentPage, ref this.currentPage, value);
            }
        }

        /// <summary>
        /// Gets the wizard close command.
        /// </summary>
        public ICommand WizardCloseCommand { get; private set; }

        /// <summary>
        /// Gets the wizard closing command.
        /// </summary>
        public ICommand WizardClosingCommand { get; private set; }

        /// <summary>
        /// Icon.
        /// </summary>
        public ImageSource WizardIcon
        {
            get
            {
                return this.wizardIcon;
            }

            protected set
            {
                this.Set(() => this.WizardIcon, ref this.wizardIcon, value);
            }
        }

        /// <summary>
        /// Title.
        /// </summary>
        public string WizardTitle
        {
            get
            {
                return this.wizardTitle;
            }

            protected set
            {
                this.Set(() => this.WizardTitle, ref this.wizardTitle, value);
            }
        }

        /// <summary>
        /// Top logo.
        /// </summary>
        public ImageSource TopLogo
        {
            get
            {
                return this.topLogo;
            }

            protected set
            {
                this.Set(() => this.TopLogo, ref this.topLogo, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the branding.
        /// </summary>
        /// <value>
        /// The Branding.
        /// </value>
        protected IBranding Branding { get; private set; }

        /// <summary>
        /// Gets the ProgramConfiguration.
        /// </summary>
        /// <value>
        /// The program Configuration.
        /// </value>
        protected IProgramConfiguration ProgramConfiguration { get; private set; }

        /// <summary>
        /// Gets the user configuration.
        /// </summary>
        /// <value>
        /// The user Configuration.
        /// </value>
        protected IUserConfiguration UserConfiguration { get; private set; }

        /// <summary>
        /// Gets the wizardController.
        /// </summary>
        /// <value>
        /// The wizard Controller.
        /// </value>
        protected IWizardController WizardController { get; private set; }

        #endregion


        #region Implementation of IWizardView

        /// <summary>
        /// The on current page changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public virtual void OnCurrentPageChanged(IPageViewModel newValue)
        {
            // Called by the controller during a page switch, after the new page's activating call.
            this.CurrentPage = newValue;
        }

        /// <summary>
        /// The on result code changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public virtual void OnResultCodeChanged(bool newValue)
        {
            this.DialogResult = newValue;
        }

        #endregion

        #region Methods

        private void OnCommandWizardCloseExecuted()
        {
            Logger.Debug("+++");
            // Closing without success and without silent confirmation; the resulting window
            // closing runs the confirmation.
            this.WizardController.StartToCloseWizard(false, false);
            Logger.Debug("---");
        }

        private void OnCommandWizardClosingExecuted(CancelEventArgs cancelEventArgs)
        {
            Logger.Debug("+++");

            // A null or false DialogResult both count as false.
            var dialogResult = this.DialogResult == true && this.DialogResult.HasValue;
            // Close returns false when the current page declines to close.
            if (this.WizardController.Close(dialogResult))
            {
                Logger.Debug("--- ok");
            }
            else
            {
                // Cancelling keeps the window open. The result is reset to null so that a later
                // true or false counts as a change and is raised again.
                cancelEventArgs.Cancel = true;
                this.DialogResult = null;
                Logger.Debug("--- vetoed");
            }
        }

        #endregion
    }
}
