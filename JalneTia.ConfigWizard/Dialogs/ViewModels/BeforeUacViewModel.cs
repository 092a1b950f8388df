/*
 * Backs a dialog whose icon, title, images and texts all come from the branding source by fixed
 * keys. Each of these is looked up again on every property read. The button caption is the
 * exception: it is read once when the object is built. The only action, ContinueCommand, logs an
 * empty debug entry and sets DialogResult to false, which a bound view can watch for.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NLog;
using SharedCode.Interfaces;
using JalneTia.ConfigWizard;

namespace JalneTia.ConfigWizard.Dialogs.ViewModels
{
    public class BeforeUacViewModel : ObservableObject
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBranding branding;
        private bool? dialogResult;

        public BeforeUacViewModel(IBranding branding)
        {
            // Fail fast here, because every image and text property dereferences branding each
            // time it is read.
            if(branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            this.branding = branding;

            ContinueCommand = new RelayCommand(OnContinueCommandExecuted);

            // Unlike the other texts, the caption is fetched once, so a later branding change will
            // not reach it.
            ContinueCommandContent = this.branding.GetBrandingValue<String>("ConfigNextCommandContent");
        }

        public ImageSource DialogIcon
        {
            get { return branding.GetBrandingValue<ImageSource>("SmartDriveSync"); }
        }

        public String DialogTitle
        {
            get { return branding.GetBrandingValue<String>("ApplicationName"); }
        }

        /// <summary>
        /// Stays null until Continue runs; the private setter goes through Set, which raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }

            private set { Set(() => DialogResult, ref dialogResult, value); }
        }

        public ImageSource TopLogo
        {
            get { return branding.GetBrandingValue<ImageSource>("TopLogo"); }
        }

        public ImageSource UAC
        {
            get { return branding.GetBrandingValue<ImageSource>("UAC"); }
        }

        public ImageSource OrdnerFreigabe
        {
            get { return branding.GetBrandingValue<ImageSource>("Ordner_Freigabe"); }
        }

        public String BeforeUacHeader
        {
            get { return branding.GetBrandingValue<String>("BeforeUacHeader"); }
        }

        public String BeforeUacBody1
        {
            get { return branding.GetBrandingValue<String>("BeforeUacBody1"); }
        }

        public String BeforeUacBody2
        {
            get { return branding.GetBrandingValue<String>("BeforeUacBody2"); }
        }

        public ICommand ContinueCommand { get; private set; }

        public string ContinueCommandContent { get; private set; }

        private void OnContinueCommandExecuted()
        {
            Logger.Debug(String.Empty);

            // Continue reports false, not true; running it a second time leaves the value at false
            // and raises no further notification.
            DialogResult = false;
        }
    }
}
