namespace SmartDriveSync.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using NLog;
    using SmartDriveSync.Enums;
    using SmartDriveSync.Interfaces;
    using SharedCode.Interfaces;

    /// <summary>
    /// View model for the main window.
    /// </summary>
    public class MainWindowViewModel : IMainWindowViewModel, INotifyPropertyChanged
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBranding branding;

        private readonly ISpaceViewModel spaceViewModel;

        private readonly ITrackingService trackingService;

        private readonly bool isInitializing;

        private bool isEnabled;

        private Visibility isVisible;

        private bool tabAccountIsSelected;

        private bool tabSpaceIsSelected;

        private bool tabSyncFolderSelectionIsSelected;

        private bool tabInfoIsSelected;

        private AvailablePages viewState;

        private Visibility tabSpaceVisibility;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        /// <param name="branding">The branding.</param>
        /// <param name="spaceViewModel">The space view model.</param>
        /// <param name="trackingService">The trackig service.</param>
        public MainWindowViewModel(IBranding branding, ISpaceViewModel spaceViewModel, ITrackingService trackingService)
        {
            Logger.Debug("+++");

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (spaceViewModel == null)
            {
                throw new ArgumentNullException("spaceViewModel");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.branding = branding;
            this.spaceViewModel = spaceViewModel;
            this.trackingService = trackingService;
            // Set before InitializeBasics so the first page selection made during construction
            // sends no tracking event. It is cleared again once construction is done.
            isInitializing = true;
            this.IsEnabled = true;
            this.InitializeBasics();
            this.isVisible = Visibility.Hidden;
            isInitializing = false;

            Logger.Debug("---");
        }

        /// <summary>
        /// Occurs when propertyvalue changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the text for settings tab.
        /// </summary>
        public string TextSettings
        {
            get { return this.branding.GetBrandingValue<string>("SettingsText"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the account tab is selected.
        /// </summary>
        public bool TabAccountIsSelected
        {
            get
            {
                return this.tabAccountIsSelected;
            }

            set
            {
                this.tabAccountIsSelected = value;
                // Deselecting leaves ViewState unchanged; only the tab becoming selected switches
                // the page. The change notification is raised after the page switch, so the
                // tracking event is sent first.
                if (value)
                {
                    this.ViewState = AvailablePages.ContentUserDataPage;
                }

                this.OnPropertyChanged("TabAccountIsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the space tab is selected.
        /// </summary>
        public bool TabSpaceIsSelected
        {
            get
            {
                return this.tabSpaceIsSelected;
            }

            set
            {
                this.tabSpaceIsSelected = value;
                if (value)
                {
                    this.ViewState = AvailablePages.ContentSpacePage;
                }

                this.OnPropertyChanged("TabSpaceIsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sync folder selection is selected.
        /// </summary>
        public bool TabSyncFolderSelectionIsSelected
        {
            get
            {
                return this.tabSyncFolderSelectionIsSelected;
            }

            set
            {
                this.tabSyncFolderSelectionIsSelected = value;
                if (value)
                {
                    this.ViewState = AvailablePages.ContentSyncFolderSelectionPage;
                }

                this.OnPropertyChanged("TabSyncFolderSelectionIsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the info tab is selected.
        /// </summary>
        public bool TabInfoIsSelected
        {
            get
            {
                return this.tabInfoIsSelected;
            }

            set
            {
                this.tabInfoIsSelected = value;
                if (value)
                {
                    this.ViewState = AvailablePages.ContentInfoPage;
                }

                this.OnPropertyChanged("TabInfoIsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the window is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets the application icon.
        /// </summary>
        public ImageSource ApplicationIcon
        {
            get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
        }

        /// <summary>
        /// Gets the account data.
        /// </summary>
        public string AccountData
        {
            get { return this.branding.GetBrandingValue<string>("AccountData"); }
        }

        /// <summary>
        /// Gets the storage quota.
        /// </summary>
        public string StorageQuota
        {
            get { return this.branding.GetBrandingValue<string>("StorageQuota"); }
        }

        /// <summary>
        /// Gets the sync folder selection text.
        /// </summary>
        public string SyncFolderSelectionText
        {
            get { return this.branding.GetBrandingValue<string>("SyncFolderSelectionText"); }
        }

        /// <summary>
        /// Gets the text for info box.
        /// </summary>
        public string InfoBoxText
        {
            get { return this.branding.GetBrandingValue<string>("InfoBoxText"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window is visible.
        /// </summary>
        public Visibility IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.isVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string ApplicationName
        {
            get { return this.branding.GetBrandingValue<string>("ApplicationName"); }
        }

        /// <summary>
        /// Gets the command when window closing.
        /// </summary>
        public ICommand CmdClosing
        {
            // A new command is created on each read. The CancelEventArgs passed here is discarded,
            // so only the hiding in CmdClose takes effect on this path.
            get { return new SimpleCommand(x => this.CmdClose(this, new CancelEventArgs())); }
        }

        /// <summary>
        /// Gets the text of the close button.
        /// </summary>
        public string CloseButtonText
        {
            get { return this.branding.GetBrandingValue<string>("ButtonTextClose"); }
        }

        /// <summary>
        /// Gets or sets the current view state.
        /// </summary>
        public AvailablePages ViewState
        {
            get
            {
                return this.viewState;
            }

            set
            {
                // Only a real page change reaches OnTabSelectionChange, which compares against the
                // old viewState. Assigning the field first would make every change look like a
                // reselection and suppress its tracking event.
                if (this.viewState == value)
                {
                    return;
                }

                this.OnTabSelectionChange(value);
                this.viewState = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the space tab is visible.
        /// </summary>
        public Visibility TabSpaceVisibility
        {
            get
            {
                return this.tabSpaceVisibility;
            }

            set
            {
                this.tabSpaceVisibility = value;
                this.OnPropertyChanged("TabSpaceVisibility");
            }
        }

        /// <summary>
        /// Activates the window and switches to the account tab.
        /// </summary>
        public void MainWindowToForeground()
        {
            // Passing through Hidden makes the bound value actually change, so the window is shown
            // again even when it was already Visible.
            this.IsVisible = Visibility.Hidden;
            this.IsVisible = Visibility.Visible;
            // Copies the current visibility without starting a new lookup. The account tab is
            // always the one shown after this call.
            this.TabSpaceVisibility = this.spaceViewModel.SpaceVisibility;
            this.TabAccountIsSelected = true;
        }

        /// <summary>
        /// Updates the space tab visibility.
        /// </summary>
        public void UpdateSpaceTab()
        {
            // Starts a lookup unless one is already running. The visibility read next still comes
            // from the previous completed lookup.
            this.spaceViewModel.RefreshUserInfo();
            this.TabSpaceVisibility = this.spaceViewModel.SpaceVisibility;
        }

        /// <summary>
        /// Activates the window and switches to the space tab.
        /// </summary>
        public void OpenSpacePage()
        {
            this.OnTabSelectionChange(AvailablePages.ContentSpacePage);
            this.TabSpaceIsSelected = true;
            // Hidden then Visible for the same reason as in MainWindowToForeground.
            this.IsVisible = Visibility.Hidden;
            this.IsVisible = Visibility.Visible;
        }

        /// <summary>
        /// Called when the window should be closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void CmdClose(object sender, CancelEventArgs e)
        {
            this.IsVisible = Visibility.Hidden;
            // Cancelling the close keeps the window and this view model alive. Closing only hides
            // the window, and MainWindowToForeground or OpenSpacePage show it again.
            e.Cancel = true;
        }

        /// <summary>
        /// Runs while isInitializing is true, so selecting the account page here is not tracked.
        /// The space tab visibility is whatever the space view model holds at this moment.
        /// </summary>
        private void InitializeBasics()
        {
            this.ViewState = AvailablePages.ContentUserDataPage;
            this.TabSpaceVisibility = this.spaceViewModel.SpaceVisibility;
        }

        private void SendTrackingPixel(string section)
        {
            // Tracking is suppressed only inside the constructor. Every later page change reports
            // one event.
            if (isInitializing)
            {
                return;
            }

            this.trackingService.TrackEvent(section, null);
        }

        /// <summary>
        /// Called on tab selection change.
        /// Sends a view pixel.
        /// </summary>
        /// <param name="page">The page.</param>
        private void OnTabSelectionChange(AvailablePages page)
        {
            // Each page change retries the quota lookup while the space tab is hidden, so the tab
            // can appear once a lookup succeeds. SpaceVisibility changes only when the background
            // lookup completes, so the value read here comes from the last finished lookup, not
            // the one just started. During construction the field still holds the enum default
            // Visibility.Visible, so no lookup starts from here.
            if (this.TabSpaceVisibility != Visibility.Visible)
            {
                this.spaceViewModel.RefreshUserInfo();
                this.TabSpaceVisibility = this.spaceViewModel.SpaceVisibility;
            }

            // Reselecting the current page sends no event. This check matters for calls that
            // bypass the ViewState setter, such as OpenSpacePage.
            if (this.ViewState == page)
            {
                return;
            }

            switch (page)
            {
                case AvailablePages.ContentUserDataPage:
                    this.SendTrackingPixel("pi.settings.accountsetup.index");
                    break;
                case AvailablePages.ContentSpacePage:
                    this.SendTrackingPixel("pi.settings.quotastatus.index");
                    this.spaceViewModel.RefreshUserInfo();
                    break;
                case AvailablePages.ContentSyncFolderSelectionPage:
                    this.SendTrackingPixel("pi.settings.syncfolders.index");
                    break;
                case AvailablePages.ContentInfoPage:
                    this.SendTrackingPixel("pi.settings.info.index");
                    break;
            }
        }

        /// <summary>
        /// Notifies that property value changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
