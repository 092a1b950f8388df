namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
	using System;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;

	using NLog;

	using SharedCode.Interfaces;

	/// <summary>
	/// Implements the <see cref="ShowEulaViewModel"/>.
	/// </summary>
	public class ShowEulaViewModel : ObservableObject
	{
		#region Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IBranding branding;

		#region Backing Fields

		private bool? dialogResult;

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ShowEulaViewModel"/> class.
		/// </summary>
		/// <param name="branding">The localized resources which are organized in a dictionary.</param>
		public ShowEulaViewModel(IBranding branding)
		{
			if (branding == null)
			{
				throw new ArgumentNullException("branding");
			}

			this.branding            = branding;

			this.DialogCloseCommand = new RelayCommand(this.OnDialogCloseCommandExecuted);
		}

		#endregion

		#region Public Properties

		public ImageSource DialogIcon
		{
			get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
		}

		public string DialogTitle
		{
			get { return this.branding.GetBrandingValue<string>("ConfigLicenceDialogTitle"); }
		}

		/// <summary>
		/// Gets or sets the dialog result.
		/// </summary>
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

		/// <summary>
		/// This is always true and never raises a change, so any focus binding applies only once.
		/// </summary>
		public bool IsDocumentFocused
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the EULA content.
		/// </summary>
		/// <value>
		/// The EULA content.
		/// </value>
		public FixedDocument Document
		{
			// The document is looked up under a single fixed key on every get, whatever the
			// current culture is.
			get { return this.branding.GetBrandingValue<FixedDocument>("eula_de"); }
		}

		/// <summary>
		/// Gets the <see cref="ICommand"/> to close the Window.
		/// </summary>
		/// <value>
		/// The <see cref="ICommand"/> to close the Window.
		/// </value>
		public ICommand DialogCloseCommand
		{
			get;	
			private set;
		}
		#endregion

		#region Commands

		/// <summary>
		/// Closing the licence view always reports false, so the result says nothing about
		/// acceptance.
		/// </summary>
		private void OnDialogCloseCommandExecuted()
		{
			Logger.Debug(string.Empty);

			this.DialogResult = false;
		}

		#endregion
	}
}
