/*
 * Contract for the info page: headline and body texts, three link captions with their URLs, an
 * advanced information text, and one command per link that opens it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Input;

namespace SmartDriveSync.Interfaces
{
	public interface IInfoViewModel
	{
		string InfoHeadlineText { get; }
		string Info1Text { get; }
		string Info2Text { get; }

		string LinkTextDataSecurity { get; }
		string LinkTextCompanyRules { get; }
		string LinkTextHelpSite { get; }

		string DataSecurityUrl { get; }
		string CompanyRulesUrl { get; }
		string HelpsiteUrl { get; }

		string AdvancedInformations { get; }

		ICommand CommandOpenDataSecurity { get; }
		ICommand CommandOpenCompanyRules { get; }
		ICommand CommandOpenHelpSite { get; }
	}
}
