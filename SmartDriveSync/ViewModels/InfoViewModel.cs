using System;
using System.Windows;
using System.Windows.Input;

using Autofac;

using SharedCode.Interfaces;
using SmartDriveSync.Interfaces;
using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;

namespace SmartDriveSync.ViewModels
{
    public class InfoViewModel : IInfoViewModel
    {
        private readonly IApplication application;
        private readonly IBranding branding;
        private readonly ITrackingService trackingService;
        private readonly IProcessService processService;

        /// <summary>
        /// All four dependencies are required. A null throws ArgumentNullException with the
        /// parameter name before any field is set.
        /// </summary>
        public InfoViewModel(IApplication application, IBranding branding, ITrackingService trackingService, IProcessService processService)
        {
            if (application == null) { throw new ArgumentNullException("application"); }
            if (branding == null) { throw new ArgumentNullException("branding"); }
            if (trackingService == null) { throw new ArgumentNullException("trackingService"); }
            if (processService == null) { throw new ArgumentNullException("processService"); }

            this.application = application;
            this.branding = branding;
            this.trackingService = trackingService;
            this.processService = processService;
        }

        #region IInfoViewModel implementation
        public string InfoHeadlineText
        {
            // The headline uses the branded application name.
            get { return this.branding.GetBrandingValue<string>("ApplicationName"); }
        }

        public string Info1Text
        {
            get
            {
                // The "Version: " prefix is a literal, not a branding value, so it is the same in
                // every branding.
                return "Version: " + this.application.ProductVersion;
            }
        }

        public string Info2Text
        {
            get { return this.application.Copyright; }
        }

        public string AdvancedInformations
        {
            get { return this.branding.GetBrandingValue<string>("AdvancedInformations"); }
        }

        public ICommand CommandOpenDataSecurity
        {
            get
            {
                // Every get returns a new command object, and the command parameter x is ignored.
                return new SimpleCommand(x =>
                {
                    this.HyperlinkClickDataSecurity();
                });
            }
        }

        public ICommand CommandOpenCompanyRules
        {
            get
            {
                return new SimpleCommand(x =>
                {
                    this.HyperlinkClickCompanyRules();
                });
            }
        }

        public ICommand CommandOpenHelpSite
        {
            get
            {
                return new SimpleCommand(x =>
                {
                    this.HyperlinkClickHelpsite();
                });
            }
        }

        /// <summary>
        /// The click handlers read the URLs through these properties, so they open whatever
        /// branding returns at click time.
        /// </summary>
        public string DataSecurityUrl { get { return this.branding.GetBrandingValue<string>("DataSecurityUrl"); } }

        public string CompanyRulesUrl { get { return this.branding.GetBrandingValue<string>("CompanyRulesUrl"); } }

        public string HelpsiteUrl { get { return this.branding.GetBrandingValue<string>("HelpsiteUrl"); } }

        /// <summary>
        /// The help link caption reuses the menu text key instead of a key of its own.
        /// </summary>
        public string LinkTextHelpSite { get { return this.branding.GetBrandingValue<string>("MenuTextShowHelp"); } }

        public string LinkTextDataSecurity { get { return this.branding.GetBrandingValue<string>("LinkTextDataSecurity"); } }

        public string LinkTextCompanyRules { get { return this.branding.GetBrandingValue<string>("LinkTextCompanyRules"); } }
        #endregion IInfoViewModel implementation

        #region Private methods
        private void HyperlinkClickDataSecurity()
        {
            // Tracking runs first, so the event is recorded whatever the browser call then does.
            this.trackingService.TrackEvent("event.settings.DataSecurity.button.index", "ns_type=hidden");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(this.DataSecurityUrl);
        }

        private void HyperlinkClickCompanyRules()
        {
            this.trackingService.TrackEvent("event.settings.CompanyRules.button.index", "ns_type=hidden");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(this.CompanyRulesUrl);
        }

        /// <summary>
        /// Opens the branded help site URL in the default browser.
        /// </summary>
        private void HyperlinkClickHelpsite()
        {
            this.trackingService.TrackEvent("event.settings.CompanyRules.button.index", "ns_type=hidden");
            this.processService.OpenUrlInDefaultBrowserAndIgnoreException(this.HelpsiteUrl);
        }
        #endregion Private methods
    }
}
