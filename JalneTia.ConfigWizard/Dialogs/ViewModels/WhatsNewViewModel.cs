namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Windows.Input;
	using System.Windows.Media;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;

	using NLog;

	using SharedCode.Interfaces;

	/// <summary>
	/// Implements the <see cref="WhatsNewViewModel"/>.
	/// </summary>
	public class WhatsNewViewModel : ObservableObject
	{
		#region Fields

		/// <summary>
		/// Each command handler logs an empty debug message, so the log records that the handler
		/// ran but carries no text.
		/// </summary>
		private static readonly Logger   Logger = LogManager.GetCurrentClassLogger();
		

		private readonly IBranding       branding;

		#region Backing Fields

		private bool?       dialogResult = null;

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="WhatsNewViewModel"/> class.
		/// </summary>
		/// <param name="branding">The localized resources which are organized in a dictionary.</param>
		public WhatsNewViewModel(IBranding branding)
		{
			if (branding == null)
			{
				throw new ArgumentNullException("branding");
			}

			this.branding = branding;

			this.ContinueCommand = new RelayCommand(this.OnContinueCommandExecuted);

			// This is read once with the same key that ButtonTextNext looks up on every get. Both
			// show the same text unless the branding value changes after construction.
			this.ContinueCommandContent = this.branding.GetBrandingValue<string>("WhatsNewButtonTextNext");
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the icon of the WhatsNew Popup Window Title/header.
		/// </summary>
		public ImageSource DialogIcon
		{
			get { return this.branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
		}

		/// <summary>
		/// Gets the 'Title' of the WhatsNew Popup Window dialog.
		/// </summary>
		public string DialogTitle
		{
			get { return this.branding.GetBrandingValue<string>("ApplicationName"); }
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
				base.Set(() => this.DialogResult, ref this.dialogResult, value);
			}
		}	

		/// <summary>
		/// Gets the headline of the new features in the WhatsNew Popup window.
		/// </summary>
		public string WhatsNewPopupWindowText
		{
			get { return this.branding.GetBrandingValue<string>("WhatsNewText"); }
		}

		/// <summary>
		/// Gets the header of the WhatsNew Popup window.
		/// </summary>
		public string WhatsNewPopupWindowParagraphTop
		{
			get { return this.branding.GetBrandingValue<string>("WhatsNewParagraphTop"); }
		}

		/// <summary>
		/// Gets the Footer of the WhatsNew Popup window.
		/// </summary>
		public string WhatsNewPopupWindowParagraphBottom
		{
			get { return this.branding.GetBrandingValue<string>("WhatsNewParagraphBottom"); }
		}

		/// <summary>
		/// Gets the content of the 'Next' button of the WhatsNew Popup window.
		/// </summary>
		public string ButtonTextNext
		{
			get { return this.branding.GetBrandingValue<string>("WhatsNewButtonTextNext"); }
		}

		/// <summary>
		/// Gets the list of all paragraphs of the WhatsNew Popup window.
		/// </summary>
		public List<string> Paragraphs
		{
			// A new list is built on every get. Callers that change it do not affect later reads,
			// and a binding gets a fresh instance each time it reads.
			get
			{
				// The list always holds six entries in fixed order. An entry is whatever the
				// branding returns for its key, so empty paragraphs are not filtered out.
				return new List<string>
					{
						this.branding.GetBrandingValue<string>("WhatsNewParagraph1"),
						this.branding.GetBrandingValue<string>("WhatsNewParagraph2"),
						this.branding.GetBrandingValue<string>("WhatsNewParagraph3"),
						this.branding.GetBrandingValue<string>("WhatsNewParagraph4"),
						this.branding.GetBrandingValue<string>("WhatsNewParagraph5"),
						this.branding.GetBrandingValue<string>("WhatsNewParagraph6")
					};
			}
		}

		/// <summary>
		/// Gets the top image for displaying at top of the WhatsNew Popup window.
		/// </summary>
		public ImageSource TopImage
		{
			get { return this.branding.GetBrandingValue<ImageSource>("install_wizard_whatsnew"); }
		}

		/// <summary>
		/// Gets the 'Continue' command of the WhatsNew Popup window. 
		/// </summary>
		public ICommand ContinueCommand
		{
			get;
			private set;
		}

		public string ContinueCommandContent
		{
			get;
			private set;
		}

		#endregion

		#region Commands

		private void OnContinueCommandExecuted()
		{
			Logger.Debug(string.Empty);

			// Continue reports false rather than true. Callers must not treat false as "cancelled"
			// for this dialog.
			this.DialogResult = false;
		}

		#endregion
	}
}
