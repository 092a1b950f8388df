/*
 * Implements the user data view model interface with fixed German captions, auto-properties that
 * hold whatever is assigned, and a command and method that do nothing. The class needs no
 * services, so it can be created without arguments.
 */
using System.Windows.Input;
using System.Windows.Media;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.ViewModels
{
    public class UserDataDesignViewModel : IUserDataViewModel
    {
        /// <summary>
        /// This property is only stored; nothing in this class reads it.
        /// </summary>
        public IContextMenuViewModel ContextMenuViewModel { get; set; }

        public string AccountData
        {
            get { return "Benutzerdaten"; }
        }

        public string ChangeUser
        {
            get { return "Hier können Sie Ihren Benutzer ändern"; }
        }

        public string AccountNameField
        {
			// Two literals are joined into one label. The underscore stays part of the returned
			// string.
			get { return "RENVENOR "+ "_Nutzer:"; }
        }

        public string CheckBoxAutoStart
        {
			get { return "RENVENOR Online-Speicher startet "+ "_automatisch mit Windows"; }
        }

       public string UserName { get; set; }

        public string CommonSettings
        {
			get { return "Allgemein"; }
        }

        public string ChangeAccountText
        {
            get { return "Nutzerkonto wechseln"; }
        }

        public bool UserNameEnabled
        {
            get { return true; }
            // The setter ignores the value, so UserNameEnabled always reads true.
            set
            {
            }
        }

        /// <summary>
        /// These bool auto-properties start false.
        /// </summary>
        public bool AutoStartIsChecked { get; set; }

       public bool IsSendErrorReportEnabled { get; set; }

        public string SendErrorReportCheckBoxText {
            get {
				return "Crash-Reports senden";
            }
        }

        public ImageSource SendErrorReportWarningImage {
            get {
				// No warning image is supplied, and the getter returns null.
				return null;
            }
        }

        public string SendErrorReportWarningText {
            get {
                return "Unterstützen Sie uns!";
            }
        }

        public ICommand CmdChangeAccount
        {

            get
            {
                // Every get returns a new command built with a null action.
                return new SimpleCommand(null);
            }
        }

        /// <summary>
        /// The body is empty, so calling this method has no effect.
        /// </summary>
        public void OpenWizard()
        {
        }
    }
}
