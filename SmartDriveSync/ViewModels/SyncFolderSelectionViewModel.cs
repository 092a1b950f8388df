/*
 * Provides two implementations of ISyncFolderSelectionViewModel. The first returns fixed texts
 * equal to its property names and a command without an action. The runtime view model looks up
 * every text in the branding by key on each property read and exposes a command that opens the
 * user wizard limited to selective sync. Both dependencies are checked in the constructor, so
 * later reads cannot meet a null branding or controller.
 */
using System;
using System.Windows.Input;
using NLog;
using SharedCode.Interfaces;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.ViewModels
{
    /// <summary>
    /// The ContextMenuViewModel property exists only on this class; the runtime view model has no
    /// such member.
    /// </summary>
    public class SyncFolderSelectionDesignViewModel : ISyncFolderSelectionViewModel
    {
        public IContextMenuViewModel ContextMenuViewModel { get; set; }

        public string SyncFolderSelectionInfoText
        {
            get { return "SyncFolderSelectionInfoText"; }
        }

        public string ButtonChangeWizard
        {
            get { return "ButtonChangeWizard"; }
        }

        public string SyncFolderSelectionTitel
        {
            get { return "SyncFolderSelectionTitel"; }
        }

        public string SyncFolderSelectionText
        {
            get { return "SyncFolderSelectionText"; }
        }

        public ICommand CommandOpenWizard
        {
            get { return new SimpleCommand(null); }
        }
    }

    public class SyncFolderSelectionViewModel : ISyncFolderSelectionViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBranding branding;
        private readonly IUserWizardController userWizardController;

        /// <summary>
        /// Null arguments fail here rather than at the first property read.
        /// </summary>
        public SyncFolderSelectionViewModel(IBranding branding, IUserWizardController userWizardController)
        {
            if (branding == null)
                throw new ArgumentNullException("branding");

            if (userWizardController == null)
                throw new ArgumentNullException("userWizardController");

            this.branding = branding;
            this.userWizardController = userWizardController;
        }

        public string SyncFolderSelectionTitel
        {
            get {
                // Branding is queried on every access; nothing is cached.
                return branding.GetBrandingValue<string>("SyncFolderSelectionTitel");
            }
        }

        public string SyncFolderSelectionText
        {
            get
            {
                return branding.GetBrandingValue<string>("SyncFolderSelectionText");
            }
        }

        public string SyncFolderSelectionInfoText
        {
            get
            {
                return branding.GetBrandingValue<string>("SyncFolderSelectionInfoText");
            }
        }

        public string ButtonChangeWizard
        {
            get
            {
                // The branding key differs from the property name, unlike the other three texts.
                return branding.GetBrandingValue<string>("ButtonTextSyncFolderSelectionWizard");
            }
        }

        public ICommand CommandOpenWizard
        {
            // A new command is built on each read; its delegate ignores the parameter.
            get { return new SimpleCommand(delegate { ButtonOpenWizard(); }); }
        }

        private void ButtonOpenWizard()
        {
            // Logs entry and exit markers around the wizard call.
            Logger.Info("+++");
            userWizardController.OpenUserWizardOnlySelectiveSync();
            Logger.Info("---");
        }

    }

}
