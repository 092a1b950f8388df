namespace JalneTia.ConfigWizard.WizardCore.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using SharedCode.Interfaces;

    /// <summary>
    /// Base of every wizard page: the three buttons of the wizard window, all collapsed until a
    /// page shows them, and the steps a page may override. Commands can not execute and do
    /// nothing unless the page overrides them.
    /// </summary>
    public abstract class PageViewModelBase : ObservableObject, IPageViewModel
    {
        #region Fields

        /// <summary>
        /// CommandManager holds its handlers weakly, so the page keeps its own alive.
        /// </summary>
        private readonly EventHandler requerySuggestedHandler;

        private string skipCommandContent;
        private Visibility skipCommandVisibility;
        private string cancelCommandContent;
        private Visibility cancelCommandVisibility;
        private string acceptCommandContent;
        private Visibility acceptCommandVisibility;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PageViewModelBase"/> class.
        /// </summary>
        /// <param name="wizardController">
        /// The controller of the wizard the page belongs to.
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
        protected PageViewModelBase(IWizardController wizardController, IBranding branding, IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration)
        {
            if (wizardController == null)
            {
                throw new ArgumentNullException("wizardController");
            }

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

            this.WizardController = wizardController;
            this.Branding = branding;
            this.ProgramConfiguration = programConfiguration;
            this.UserConfiguration = userConfiguration;

            this.SkipCommand = new RelayCommand(this.OnCommandSkipExecuted, this.CanExecuteCommandSkip);
            this.CancelCommand = new RelayCommand(this.OnCommandCancelExecuted, this.CanExecuteCommandCancel);
            this.AcceptCommand = new RelayCommand(this.OnCommandAcceptExecuted, this.CanExecuteCommandAccept);

            this.SkipCommandVisibility = Visibility.Collapsed;
            this.CancelCommandVisibility = Visibility.Collapsed;
            this.AcceptCommandVisibility = Visibility.Collapsed;

            // This RelayCommand raises CanExecuteChanged only when told to, while the pages
            // expect WPF to re-query their buttons after each input, e.g. when the licence is
            // ticked or the credentials are typed.
            this.requerySuggestedHandler = (sender, e) => this.RaiseCommandsCanExecuteChanged();
            CommandManager.RequerySuggested += this.requerySuggestedHandler;
        }

        #endregion

        #region Public Properties

        public RelayCommand SkipCommand { get; private set; }

        public string SkipCommandContent
        {
            get { return this.skipCommandContent; }
            set { this.Set(() => this.SkipCommandContent, ref this.skipCommandContent, value); }
        }

        public Visibility SkipCommandVisibility
        {
            get { return this.skipCommandVisibility; }
            set { this.Set(() => this.SkipCommandVisibility, ref this.skipCommandVisibility, value); }
        }

        public RelayCommand CancelCommand { get; private set; }

        public string CancelCommandContent
        {
            get { return this.cancelCommandContent; }
            set { this.Set(() => this.CancelCommandContent, ref this.cancelCommandContent, value); }
        }

        public Visibility CancelCommandVisibility
        {
            get { return this.cancelCommandVisibility; }
            set { this.Set(() => this.CancelCommandVisibility, ref this.cancelCommandVisibility, value); }
        }

        public RelayCommand AcceptCommand { get; private set; }

        public string AcceptCommandContent
        {
            get { return this.acceptCommandContent; }
            set { this.Set(() => this.AcceptCommandContent, ref this.acceptCommandContent, value); }
        }

        public Visibility AcceptCommandVisibility
        {
            get { return this.acceptCommandVisibility; }
            set { this.Set(() => this.AcceptCommandVisibility, ref this.acceptCommandVisibility, value); }
        }

        #endregion

        #region Properties

        protected IWizardController WizardController { get; private set; }

        protected IBranding Branding { get; private set; }

        protected IProgramConfiguration ProgramConfiguration { get; private set; }

        protected IUserConfiguration UserConfiguration { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// A page that does not say otherwise keeps the wizard open, as the install progress page
        /// must while its installation runs.
        /// </summary>
        public virtual bool ConfirmToClose()
        {
            return false;
        }

        public virtual void OnWizardClosed(bool result)
        {
        }

        public virtual void OnPageActivating()
        {
        }

        public virtual void OnPageActivated()
        {
        }

        public virtual void OnPageDeactivating()
        {
        }

        public virtual void OnPageDeactivated()
        {
        }

        #endregion

        #region Protected Methods

        protected virtual bool CanExecuteCommandSkip()
        {
            return false;
        }

        protected virtual void OnCommandSkipExecuted()
        {
        }

        protected virtual bool CanExecuteCommandCancel()
        {
            return false;
        }

        protected virtual void OnCommandCancelExecuted()
        {
        }

        protected virtual bool CanExecuteCommandAccept()
        {
            return false;
        }

        protected virtual void OnCommandAcceptExecuted()
        {
        }

        #endregion

        #region Private Methods

        private void RaiseCommandsCanExecuteChanged()
        {
            this.SkipCommand.RaiseCanExecuteChanged();
            this.CancelCommand.RaiseCanExecuteChanged();
            this.AcceptCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
