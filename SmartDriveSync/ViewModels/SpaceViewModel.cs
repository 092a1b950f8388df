namespace SmartDriveSync.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Input;
    using CommunicationDefinitions.Interfaces;
    using NLog;
    using SharedCode.Interfaces;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;
    using SmartDriveSync.Interfaces;
    using SmartDriveSync.Models;

    /// <summary>
    /// View model for the space view.
    /// </summary>
    public class SpaceViewModel : ISpaceViewModel, INotifyPropertyChanged
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBranding branding;
        private readonly IUserConfiguration userConfiguration;
        private readonly IQuotaProvider quotaProvider;
        private readonly ITrackingService trackingService;
        private readonly IProcessService processService;
        private readonly IByteUnitsFormatter byteUnitsFormatter;
        private readonly BackgroundWorker userInfoBackgroundWorker;
        private bool userInfoStarted;
        private double spaceUsed;
        private double spaceAvailable;
        private Brush spaceBrush;
        private string spaceInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpaceViewModel"/> class.
        /// </summary>
        /// <param name="branding">The branding.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="quotaProvider">The quota provider.</param>
        /// <param name="trackingService">The trackig service.</param>
        /// <param name="processService">The process service.</param>
        /// <param name="byteUnitsFormatter">The byte units formatter.</param>
        public SpaceViewModel(IBranding branding, IUserConfiguration userConfiguration, IQuotaProvider quotaProvider, ITrackingService trackingService, IProcessService processService,
            IByteUnitsFormatter byteUnitsFormatter)
        {
            Logger.Debug("ctor(); beg");

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (quotaProvider == null)
            {
                throw new ArgumentNullException("quotaProvider");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            if (processService == null)
            {
                throw new ArgumentNullException("processService");
            }

            if (byteUnitsFormatter == null)
            {
                throw new ArgumentNullException("byteUnitsFormatter");
            }

            this.branding = branding;
            this.userConfiguration = userConfiguration;
            this.quotaProvider = quotaProvider;
            this.trackingService = trackingService;
            this.processService = processService;
            this.byteUnitsFormatter = byteUnitsFormatter;
            this.userInfoStarted = false;

            this.userInfoBackgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false
            };

            this.userInfoBackgroundWorker.DoWork += this.UserInfoWorkerDoWork;
            this.userInfoBackgroundWorker.RunWorkerCompleted += this.UserInfoWorkerRunWorkerCompleted;

            // Gives the bound properties defined values and keeps the space tab collapsed until
            // the first lookup finishes.
            this.SetSpaceUndefined();

            this.RefreshUserInfo();
            // Initial colour until a lookup result sets one from the usage ratio.
            this.SpaceBrush = System.Windows.Media.Brushes.MediumSeaGreen;
            Logger.Debug("ctor(); end");
        }

        /// <summary>
        /// Raised when property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the storage quota.
        /// </summary>
        public string StorageQuota
        {
            get { return this.branding.GetBrandingValue<string>("StorageQuota"); }
        }

        /// <summary>
        /// Gets the link text to obtain more space.
        /// </summary>
        public string LinkTextMoreSpace
        {
            get { return this.branding.GetBrandingValue<string>("LinkTextMoreSpace"); }
        }

        /// <summary>
        /// Gets the link.
        /// </summary>
        public string BuyMoreSpaceUrl
        {
            get { return this.branding.GetBrandingValue<string>("BuyMoreSpaceUrl"); }
        }

        /// <summary>
        /// Gets the command for buying more space.
        /// </summary>
        public ICommand CommandBuyMoreSpace
        {
            get { return new SimpleCommand(x => this.HyperlinkClickBuyMoreSpace()); }
        }

        /// <summary>
        /// Gets or sets the occupied space.
        /// </summary>
        public double SpaceUsed
        {
            get
            {
                return this.spaceUsed;
            }

            set
            {
                this.spaceUsed = value;
                this.OnPropertyChanged("SpaceUsed");
            }
        }

        /// <summary>
        /// Gets or sets the available space.
        /// If total is 0 and occupied is 0 the space is unknown
        /// </summary>
        public double SpaceAvailable
        {
            get
            {
                return this.spaceAvailable;
            }

            set
            {
                this.spaceAvailable = value;
                this.OnPropertyChanged("SpaceAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the color of the progress bar.
        /// </summary>
        public Brush SpaceBrush
        {
            get
            {
                return this.spaceBrush;
            }

            set
            {
                this.spaceBrush = value;
                this.OnPropertyChanged("SpaceBrush");
            }
        }

        /// <summary>
        /// Gets or sets the space info.
        /// </summary>
        public string SpaceInfo
        {
            get
            {
                return this.spaceInfo;
            }

            set
            {
                this.spaceInfo = value;
                this.OnPropertyChanged("SpaceInfo");
            }
        }

        /// <summary>
        /// Gets the space visibility.
        /// </summary>
        public Visibility SpaceVisibility { get; private set; }

        /// <summary>
        /// Refreshes the user information querying the portal.
        /// </summary>
        public void RefreshUserInfo()
        {
            Logger.Debug("RefreshUserInfo(); beg");
            // Only one lookup runs at a time. BackgroundWorker throws InvalidOperationException
            // when started while busy, so calls made during a running lookup are dropped, not
            // queued. The flag is cleared in the completed handler.
            if (!this.userInfoStarted)
            {
                this.userInfoStarted = true;
                this.userInfoBackgroundWorker.RunWorkerAsync();
            }

            Logger.Debug("RefreshUserInfo(); end");
        }

        /// <summary>
        /// Handles the DoWork event of the userInfoWroker control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The DoWorkEventArgs instance containing the event data.</param>
        private void UserInfoWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread. The credentials are read at the time of each lookup,
            // so a changed account is picked up by the next refresh.
            e.Result = this.quotaProvider.GetQuotaInformation(this.userConfiguration.UserName, this.userConfiguration.Password);
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the userInfoWorker control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RunWorkerCompletedEventArgs instance containing the event data.</param>
        private void UserInfoWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the synchronization context that was current when
            // RunWorkerAsync was called, so the bound properties are set on that thread.
            var quotaInformation = (QuotaInformation)e.Result;
            Logger.Debug("userInfoWorker_RunWorkerCompleted(); StatusCode: {0}", quotaInformation.StatusCode);

            // Any status other than OK hides the space tab and resets both values to 0. The
            // previous numbers are not kept.
            if (quotaInformation.StatusCode != HttpStatusCode.OK)
            {
                this.SetSpaceUndefined();
            }
            else
            {
                this.SetSpace(quotaInformation.UsedSpace, quotaInformation.MaxSpace);
            }

            // Cleared last, after the properties are set; from here on a new lookup can start.
            this.userInfoStarted = false;
        }

        /// <summary>
        /// Sets the space undefined to hide it.
        /// </summary>
        private void SetSpaceUndefined()
        {
            this.SpaceAvailable = 0;
            this.SpaceUsed = 0;
            this.SpaceVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the space.
        /// </summary>
        /// <param name="occupied">The occupied space.</param>
        /// <param name="total">The total space.</param>
        private void SetSpace(ulong occupied, ulong total)
        {
            // SpaceVisibility raises no change notification. Readers see the new value only when
            // they read it again, as MainWindowViewModel does after a refresh.
            this.SpaceVisibility = Visibility.Visible;
            // The text is the used size, a branding text, the total size and a closing branding
            // text, separated by single spaces. Both sizes pass through the byte units formatter.
            this.SpaceInfo = string.Format("{0} {1} {2} {3}", this.byteUnitsFormatter.Format(occupied), this.branding.GetBrandingValue<string>("TextBetweenSpaces"), this.byteUnitsFormatter.Format(total), this.branding.GetBrandingValue<string>("TextEndSpaces"));

            // Converted to double for the bound properties. Counts above 2^53 bytes lose precision
            // here, while SpaceInfo is built from the exact ulong values.
            this.SpaceUsed = Convert.ToDouble(occupied);
            this.SpaceAvailable = Convert.ToDouble(total);

            // Thresholds: below 75 % of total is green, 75 % up to below 90 % is orange, 90 % and
            // above is dark red. With a total of 100 GB, 70 GB is green, 80 GB is orange and 90 GB
            // is dark red. With a total of 0 neither comparison holds, so the brush is dark red.
            if (this.SpaceUsed < this.SpaceAvailable * 0.75)
            {
                this.SpaceBrush = System.Windows.Media.Brushes.MediumSeaGreen;
            }
            else if (this.SpaceUsed < this.SpaceAvailable * 0.9)
            {
                this.SpaceBrush = System.Windows.Media.Brushes.Orange;
            }
            else
            {
                this.SpaceBrush = System.Windows.Media.Brushes.DarkRed;
            }
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonUp event of the HyperlinkMoreSpace control.
        /// </summary>
        private void HyperlinkClickBuyMoreSpace()
        {
            // The tracking event is sent before the browser is opened. The URL is read from
            // branding on each click.
            this.trackingService.TrackEvent("event.settings.accountupgrade.button.index", "ns_type=hidden");

            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(this.BuyMoreSpaceUrl);
        }

        /// <summary>
        /// Raises PropertyValueChanged.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
