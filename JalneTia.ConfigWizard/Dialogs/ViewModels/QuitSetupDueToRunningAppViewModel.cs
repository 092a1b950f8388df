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
/// Implements the <see cref="QuitSetupDueToRunningAppViewModel"/>.
/// </summary>
public class QuitSetupDueToRunningAppViewModel : ObservableObject
{
	#region Fields

	/// <summary>
	/// Each button logs an empty debug entry before setting the result.
	/// </summary>
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private readonly IBranding branding;

	#region Backing Fields

	/// <summary>
	/// This stays null until a button is pressed, so a null result means the window was closed some
	/// other way.
	/// </summary>
	private bool? dialogResult;

	#endregion

	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="QuitSetupDueToRunningAppViewModel"/> class.
	/// </summary>
	/// <param name="branding">The localized resources which are organized in a dictionary.</param>
	public QuitSetupDueToRunningAppViewModel(IBranding branding)
	{
		if (branding == null)
		{
			throw new ArgumentNullException("branding");
		}

		this.branding = branding;

		this.SetupContinueCommand = new RelayCommand(this.OnSetupContinueCommandExecuted);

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
		get { return this.branding.GetBrandingValue<string>("ConfigApplicationStillRunningText"); }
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
	/// Continue button will continue installation wizard
	/// </summary>
	public ICommand SetupContinueCommand
	{
		get;
		private set;
	}

	/// <summary>
	/// Content text for button <see cref="SetupContinueCommand"/>
	/// </summary>
	public string SetupContinueCommandContent
	{
		get { return this.branding.GetBrandingValue<string>("ConfigContinueSetupCommandContent"); }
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

	private void OnSetupContinueCommandExecuted()
	{
		Logger.Debug(string.Empty);

		// False means setup goes on even though the app is still running.
		this.DialogResult = false;
	}

	private void OnSetupQuitCommandExecuted()
	{
		Logger.Debug(string.Empty);

		// True means the user chose to quit setup. Callers must read true as "quit", not as
		// "continue".
		this.DialogResult = true;
	}

	#endregion Internal Methods
}
}
