using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using CommunicationDefinitions.Interfaces;
using JalneTia.ConfigWizard;
using JalneTia.ConfigWizard.Dialogs.ViewModels;
using JalneTia.ConfigWizard.WizardCore.ViewModels;
using JalneTia.ConfigWizard.Wizards.Models;
using JalneTia.ConfigWizard.Wizards.ViewModels;
using SharedCode;
using SharedCode.Interfaces;
using Tests.RestFs;
using Xunit;

namespace Tests.ConfigWizard
{
    /// <summary>
    /// The user wizard's pages on a WizardController, added in the order UserWizardViewModel adds
    /// them. The window's part is played here: its closing calls Close with the result, and the
    /// quit dialog is answered through the ConfirmToQuitViewModel's own commands. WPF's
    /// PresentationCore and PresentationFramework are the stand-ins of stubs/Wpf.
    /// </summary>
    public sealed class UserWizardTests : IDisposable
    {
        private readonly StandIn standIn = new StandIn();
        private readonly IBranding branding = new BrandingContainer().GetActiveBranding();
        private readonly UserSettings account = new UserSettings { UserName = "alice", Password = "old", LastQuota = 5 };
        private readonly QuitDialog dialogs = new QuitDialog();
        private readonly WizardController controller = new WizardController();
        private readonly UserWizardData data;
        private readonly List<IPageViewModel> pages;
        private bool? closed;

        public UserWizardTests()
        {
            Directory.CreateDirectory(Path.Combine(this.standIn.Folder, "sync"));
            File.WriteAllText(Path.Combine(this.standIn.Folder, "sync", "old.txt"), "old");
            this.data = new UserWizardData(this.account.UserName, this.account.Password, this.branding.GetBrandingValue<string>("AccountNameSuffix"), Path.Combine(this.standIn.Folder, "sync"), Path.Combine(this.standIn.Folder, "data"), null);
            this.controller.RaiseCurrentPageChanged = page => { };
            this.controller.RaiseResultCodeChanged = result => this.closed = this.controller.Close(result);

            this.standIn.Server.AddAccount("bob", "new", StandIn.Quota);
            ProgramSettings settings = this.standIn.Settings;
            var tracking = new RecordingTracking();
            this.pages = new List<IPageViewModel>
                {
                    new UserCredentialsPageViewModel(this.controller, this.data, this.branding, settings, this.account, this.dialogs, Registered.QuotaProvider(settings), Registered.HashedAccountIdProvider(settings), tracking),
                    new UserSelectiveSyncPageViewModel(this.controller, this.data, false, this.branding, settings, this.account, this.dialogs, tracking),
                    new UserMergeSyncDataPageViewModel(this.controller, this.data, this.branding, settings, this.account, this.dialogs, tracking),
                    new UserSettingsCompleteViewModel(this.controller, this.data, this.branding, settings, this.account),
                    new UserFinishedPageViewModel(this.controller, this.data, this.branding, settings, this.account, tracking),
                };
            this.pages.ForEach(this.controller.AddRegularPage);
            this.controller.ActivateRegularPageByOffset(0);
        }

        /// <summary>
        /// Typing the credentials enables Next when WPF re-queries the commands; after the server's
        /// OK to the check the hashed account id is fetched, the selective sync page skips itself
        /// for an account with under 250 MB in use, and the merge page asks a new user about the
        /// files in the sync folder. Next, past the settings-complete step, reaches the finished
        /// page, whose OK closes without asking and stores the account; the sync folder is set up
        /// for the new user.
        /// </summary>
        [Fact]
        public void NewUserGoesThroughToFinishedAndIsStored()
        {
            var credentials = (UserCredentialsPageViewModel)this.pages[0];
            var raised = 0;
            credentials.AcceptCommand.CanExecuteChanged += (sender, e) => raised++;
            credentials.UserName = string.Empty;
            Assert.False(credentials.AcceptCommand.CanExecute(null));
            credentials.UserName = "bob";
            credentials.Password = "new";
            CommandManager.InvalidateRequerySuggested();
            Assert.Equal(1, raised);
            Assert.True(credentials.AcceptCommand.CanExecute(null));

            credentials.AcceptCommand.Execute(null);
            Wait.For(() => this.controller.CurrentPage != credentials);
            var merge = Assert.IsType<UserMergeSyncDataPageViewModel>(this.controller.CurrentPage);
            merge.AcceptCommand.Execute(null);

            var finished = Assert.IsType<UserFinishedPageViewModel>(this.controller.CurrentPage);
            Assert.True(this.data.IsWizardIrrevocablyAccepted);
            finished.AcceptCommand.Execute(null);

            Assert.True(this.closed);
            Assert.Empty(this.dialogs.Asked);
            Assert.Equal(new object[] { "bob", "new", 0UL }, new object[] { this.account.UserName, this.account.Password, this.account.LastQuota });
            Assert.False(string.IsNullOrEmpty(this.account.HashedUasAccountId));
            Assert.True(File.Exists(Path.Combine(this.standIn.Folder, "sync", "old.txt")));
            Assert.True(Directory.Exists(Path.Combine(this.standIn.Folder, "data")));
        }

        /// <summary>
        /// A wrong password keeps the credentials page, with the unauthorized message shown.
        /// Closing with the window's close button asks: Continue keeps the wizard on its page,
        /// Quit closes it and nothing is stored. Cancel asks the same way.
        /// </summary>
        [Fact]
        public void AWrongPasswordOrContinueKeepsTheWizard()
        {
            var credentials = (UserCredentialsPageViewModel)this.controller.CurrentPage;
            credentials.UserName = "bob";
            credentials.Password = "wrong";
            credentials.AcceptCommand.Execute(null);
            Wait.For(() => credentials.ErrorBoxVisibility == Visibility.Visible);
            Assert.Same(credentials, this.controller.CurrentPage);
            Assert.Equal(this.branding.GetBrandingValue<string>("ConfigUserCredentialsUnauthorizedErrorMessageText"), credentials.ErrorMessageText);

            Assert.False(this.controller.Close(false));
            Assert.Same(credentials, this.controller.CurrentPage);

            this.dialogs.Quit = true;
            credentials.CancelCommand.Execute(null);
            Assert.True(this.closed);
            Assert.Equal(2, this.dialogs.Asked.Count);
            Assert.Equal(this.branding.GetBrandingValue<string>("ConfigUserWizardConfirmToQuitText"), this.dialogs.Asked[1].DialogText);
            Assert.Equal(new object[] { "alice", "old", 5UL }, new object[] { this.account.UserName, this.account.Password, this.account.LastQuota });
        }

        /// <summary>
        /// The same user has nothing to merge, so the merge page skips itself as well. Once past
        /// the settings-complete step the finished page closes without asking, and even closed
        /// by the close button the changed password is stored; quota and folders stay.
        /// </summary>
        [Fact]
        public void SameUserSkipsToFinishedWhichClosesWithoutAsking()
        {
            ((UserCredentialsPageViewModel)this.controller.CurrentPage).Password = "new";
            this.controller.ActivateRegularPageByOffset(1);
            Assert.IsType<UserFinishedPageViewModel>(this.controller.CurrentPage);

            Assert.True(this.controller.Close(false));
            Assert.Empty(this.dialogs.Asked);
            Assert.Equal(new object[] { "alice", "new", 5UL }, new object[] { this.account.UserName, this.account.Password, this.account.LastQuota });
            Assert.False(Directory.Exists(Path.Combine(this.standIn.Folder, "data")));
        }

        public void Dispose()
        {
            this.standIn.Dispose();
        }

        /// <summary>
        /// The user at the quit dialog: Continue, or Quit once Quit is set. (SmartDriveSync's DialogService
        /// shows a WPF window.)
        /// </summary>
        private sealed class QuitDialog : IDialogService
        {
            internal bool Quit { get; set; }

            internal List<ConfirmToQuitViewModel> Asked { get; } = new List<ConfirmToQuitViewModel>();

            public bool ShowPopupDialog(object viewModel)
            {
                var dialog = (ConfirmToQuitViewModel)viewModel;
                this.Asked.Add(dialog);
                (this.Quit ? dialog.QuitCommand : dialog.ContinueCommand).Execute(null);
                return dialog.DialogResult == true;
            }

            public bool ShowPopupDialog<T>() where T : new() => throw new NotSupportedException();

            public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton messageBoxButton) => throw new NotSupportedException();
        }
    }
}
