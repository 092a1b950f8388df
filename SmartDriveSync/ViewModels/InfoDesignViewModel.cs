/*
 * Supplies fixed texts for every IInfoViewModel string, each equal to its own property name, and
 * link commands that carry no action.
 */
using System.Windows.Input;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.ViewModels
{
    public class InfoDesignViewModel : IInfoViewModel
    {
        /// <summary>
        /// Each string property returns its own name as a literal, so bindings show which property
        /// they read.
        /// </summary>
        public string InfoHeadlineText { get { return "InfoHeadlineText"; } }

        public string Info1Text { get { return "Info1Text"; } }

        public string Info2Text { get { return "Info2Text"; } }

        public string LinkTextDataSecurity { get { return "LinkTextDataSecurity"; } }

        public string LinkTextCompanyRules { get { return "LinkTextCompanyRules"; } }

        public string LinkTextHelpSite { get { return "LinkTextHelpSite"; } }

        public string DataSecurityUrl { get { return "DataSecurityUrl"; } }

        public string CompanyRulesUrl { get { return "CompanyRulesUrl"; } }

        public string HelpsiteUrl { get { return "HelpsiteUrl"; } }

        public string AdvancedInformations { get { return "AdvancedInformations"; } }

        /// <summary>
        /// Each read builds a new SimpleCommand holding a null delegate.
        /// </summary>
        public ICommand CommandOpenDataSecurity
        {
            get { return new SimpleCommand(null); }
        }

        public ICommand CommandOpenCompanyRules 
        {
            get { return new SimpleCommand(null); }
        }

        public ICommand CommandOpenHelpSite
        {
            get { return new SimpleCommand(null); }
        }
    }
}
