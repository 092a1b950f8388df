namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
#region Using Directives

using System;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NLog;

using SharedCode.Interfaces;

#endregion

/// <summary>
/// Implements the <see cref="NewerVersionInstalledViewModel"/>.
/// </summary>
public class NewerVersionInstalledViewModel : ObservableObject
{
	#region Fields

	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private readonly IBranding branding;

	#region Backing Fields

	/// <summary>
	/// This stays null until the quit button is pressed.
	/// </summary>
	private bool? dialogResult;

	#endregion

	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="NewerVersionInstalledViewModel"/> class.
	/// </summary>
	/// <param name="branding">The localized resources which are organized in a dictionary.</param>
	public NewerVersionInstalledViewModel(IBranding branding)
	{
		if (branding == null)
		{
			throw new ArgumentNullException("branding");
		}

		this.branding = branding;

		// Only a quit command exists, so this notice offers no way to continue setup.
		this.SetupQuitCommand = new RelayCommand(this.OnSetupQuitCommandExecuted);
	}

	#endregion

	#region Public Properties

	public ImageSource DialogIcon
	{
		get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
	}

	public string DialogTitle
	{
		get { return this.branding.GetBrandingValue<string>("ApplicationName"); }
	}

	public string DialogText
	{
		get { return this.branding.GetBrandingValue<string>("ConfigNewerVersionInstalledText"); }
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
			Set(() => this.DialogResult, ref this.dialogResult, value);
		}
	}

	/// <summary>
	/// Quit button will quit installation wizard
	/// </summary>
	public ICommand SetupQuitCommand
	{
		get;
		private set;
	}

	/// <summary>
	/// Content text for button <see cref="SetupQuitCommand"/>
	/// </summary>
	public string SetupQuitCommandContent
	{
		get { return this.branding.GetBrandingValue<string>("ConfigQuitSetupCommandContent"); }
	}

	#endregion Public Properties

	#region Internal Methods

	private void OnSetupQuitCommandExecuted()
	{
		Logger.Debug(string.Empty);

		// Quitting reports false here, which is the opposite of QuitSetupDueToRunningAppViewModel,
		// where quit reports true. Callers must not share one result mapping between the two.
		this.DialogResult = false;
	}

	#endregion Internal Methods
}
}
