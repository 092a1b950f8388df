/*
 * Contract for the account page. It holds labels and the user name, a bindable auto-start flag,
 * and an error-report opt-in with its warning text and image. CmdChangeAccount and OpenWizard are
 * used to change the account.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Input;
using System.Windows.Media;

namespace SmartDriveSync.Interfaces
{
	public interface IUserDataViewModel
	{
		string AccountData { get; }
		string ChangeUser { get; }
		string AccountNameField { get; }
		string CheckBoxAutoStart { get; }
		string UserName { get; }
		string ChangeAccountText { get; }
		string CommonSettings { get; }

		bool AutoStartIsChecked { get; set; }

		bool IsSendErrorReportEnabled { get; set; }
		string SendErrorReportCheckBoxText { get; }
		ImageSource SendErrorReportWarningImage { get; }
		string SendErrorReportWarningText { get; }

		ICommand CmdChangeAccount { get; }

		void OpenWizard();
	}
}
