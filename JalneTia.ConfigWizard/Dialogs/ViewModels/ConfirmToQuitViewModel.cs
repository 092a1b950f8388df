/*
 * Backs a two-button confirmation dialog. The caller supplies the message text and both button
 * captions, while the icon and title are read from the branding source on every get. The
 * constructor validates all four arguments, stores the texts through change-notifying setters and
 * wires the two relay commands. Running the continue command sets DialogResult to false, and
 * running the quit command sets it to true. A view bound to DialogResult learns of the change
 * through the PropertyChanged event that Set raises.
 */
namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
	#region Using Directives

	using System;
	using System.Windows.Input;
	using System.Windows.Media;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;

	using NLog;

	using SharedCode.Interfaces;

	#endregion

	public class ConfirmToQuitViewModel : ObservableObject
	{

		#region Fields

		private static readonly Logger   Logger = LogManager.GetCurrentClassLogger();
		

		private readonly IBranding       branding;
		#region Backing Fields

		private string      dialogText             = null;
		/// <summary>
		/// Stays null until a command runs; after that, false means continue and true means quit.
		/// </summary>
		private bool?       dialogResult           = null;
		private string      continueCommandContent = null;
		private string      quitCommandContent     = null;

		#endregion



		#endregion

		#region Constructor
		/// <summary>
		/// Empty strings are rejected along with null, and both cases throw ArgumentNullException
		/// with the argument's name.
		/// </summary>
		public ConfirmToQuitViewModel(string dialogText,string continueCommandContent, string  quitCommandContent, IBranding branding)
		{
			if (string.IsNullOrEmpty(dialogText))
			{
				throw new ArgumentNullException("dialogText");
			}

			if (string.IsNullOrEmpty(continueCommandContent))
			{
				throw new ArgumentNullException("continueCommandContent");
			}

			if (string.IsNullOrEmpty(quitCommandContent))
			{
				throw new ArgumentNullException("quitCommandContent");
			}

			if (branding == null)
			{
				throw new ArgumentNullException("branding");
			}

			this.branding              = branding;

			this.DialogText            = dialogText;

			this.ContinueCommandContent = continueCommandContent;
			this.QuitCommandContent     = quitCommandContent;
			
			// No CanExecute predicate is given, so both commands are always enabled.
			this.ContinueCommand        = new RelayCommand(this.OnContinueCommandExecuted);
			this.QuitCommand            = new RelayCommand(this.OnQuitCommandExecuted);

		}
		#endregion

		#region Public Properties
		public ImageSource DialogIcon 
		{
			// Looked up again on every read; nothing is cached in this class.
			get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
		}

		public string DialogTitle 
		{
			get { return this.branding.GetBrandingValue<string>("ApplicationName"); }
		}

		public string DialogText
		{
			get
			{
				return this.dialogText;
			}
			
			private set
			{
				// Set raises PropertyChanged only when the new value differs from the stored one.
				base.Set(() => this.DialogText, ref this.dialogText, value);
			}
		}

		public bool? DialogResult
		{
			get
			{
				return this.dialogResult;
			}
			
			private set
			{
				base.Set(() => this.DialogResult, ref this.dialogResult, value);
			}
		}

		public ICommand ContinueCommand
		{
			get;
			private set;
		}

		public string ContinueCommandContent
		{
			get
			{
				return this.continueCommandContent;
			}

			private set
			{
				base.Set(() => this.ContinueCommandContent, ref this.continueCommandContent, value);
			}
		}

		public ICommand QuitCommand
		{
			get;	
			private set;
		}

		public string QuitCommandContent
		{
			get
			{
				return this.quitCommandContent;
			}

			private set
			{
				base.Set(() => this.QuitCommandContent, ref this.quitCommandContent, value);
			}
		}
		#endregion

		#region Commands

		private void OnContinueCommandExecuted()
		{
			Logger.Debug(string.Empty);

			this.DialogResult = false;
		}

		private void OnQuitCommandExecuted()
		{
			Logger.Debug(string.Empty);

			this.DialogResult = true;
		}

		#endregion
	}
}
