namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
	using System;
	using System.Windows.Input;
	using System.Windows.Media;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;

	using SharedCode.Interfaces;

	/// <summary>
	/// Implements the <see cref="UpdateInfoViewModel"/>.
	/// </summary>
	public class UpdateInfoViewModel : ObservableObject
	{
		#region Fields

		/// <summary>
		/// Every displayed string and image is looked up from this branding source, so it must be
		/// set before any binding reads a property.
		/// </summary>
		private readonly IBranding branding;
		#region Backing Fields

		private bool?       dialogResult = null;

		private ImageSource topLogo = null;

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="UpdateInfoViewModel"/> class.
		/// </summary>
		/// <param name="branding">The localized resources which are organized in a dictionary.</param>
		public UpdateInfoViewModel(IBranding branding)
		{
			if (branding == null)
			{
				throw new ArgumentNullException("branding");
			}

			this.branding = branding;

			// The command has no CanExecute predicate, so the OK button is always enabled.
			this.OkCommand = new RelayCommand(this.OnOkCommandExecuted);

			// The logo is read once here, while the other images are looked up on each get. A
			// later change to the branding value therefore only shows up through the protected
			// TopLogo setter.
			this.topLogo = this.branding.GetBrandingValue<ImageSource>("TopLogo");
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// The icon key is the same one the other dialogs use, so all of them share one window
		/// icon.
		/// </summary>
		public ImageSource DialogIcon
		{
			get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
		}

		public string DialogTitle
		{
			get { return this.branding.GetBrandingValue<string>("ApplicationName") ; }
		}

		/// <summary>
		/// Gets the dialog result.
		/// </summary>
		public bool? DialogResult
		{
			get
			{
				return this.dialogResult;
			}

			private set
			{
				// Set raises PropertyChanged only when the value actually changes. The view can
				// watch this property to close the window once a result arrives.
				base.Set(() => this.DialogResult, ref this.dialogResult, value);
			}
		}

		/// <summary>
		/// Gets the top logo for displaying at top of the update info window.
		/// </summary>
		public ImageSource TopLogo
		{
			get
			{
				return this.topLogo;
			}

			protected set
			{
				base.Set(() => this.TopLogo, ref this.topLogo, value);
			}
		}

		/// <summary>
		/// Gets the header of the update info window.
		/// </summary>
		public string UpdateInfoHeader
		{
			get { return this.branding.GetBrandingValue<string>("UpdateInfoHeader"); }
		}

		/// <summary>
		/// Gets the 1st text-message of the update info window.
		/// </summary>
		public string UpdateInfoText1
		{
			get { return this.branding.GetBrandingValue<string>("UpdateInfoText1"); }
		}

		public ImageSource UpdateInfoBodyImage
		{
			get { return this.branding.GetBrandingValue<ImageSource>("UpdateInfoBodyImage"); }
		}

		/// <summary>
		/// Gets the 'OK' command of the update info window. 
		/// </summary>
		public ICommand OkCommand
		{
			get;
			private set;
		}

		public string OkCommandContent
		{
			get { return this.branding.GetBrandingValue<string>("ConfigOkayCommandContent"); }
		}

		#endregion

		#region Commands

		private void OnOkCommandExecuted()
		{
			// OK is the only way this dialog sets a result, and it always reports true.
			this.DialogResult = true;
		}

		#endregion
	}
}
