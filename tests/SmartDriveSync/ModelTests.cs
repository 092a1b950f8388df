namespace Tests.SmartDriveSync
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows.Threading;
    using CommunicationDefinitions.Interfaces;
    using global::SmartDriveSync.Models;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Json;
    using JalneTia.PcSync.Logic.Utilities.Time;
    using SharedCode;
    using SharedCode.Interfaces;
    using Tests.RestFs;
    using Xunit;

    /// <summary>
    /// The tray program's models (SmartDriveSync) against the stand-in, built as App.xaml.cs builds them, with
    /// the settings it hands them (see ProgramSettings) and the user settings kept in memory.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// A new account has no storage, so the userinfo GET answers 404 and the provider creates
        /// the storage; its quota is read, and read again from the storage now there. Bad
        /// credentials give 401, no server 0.
        /// </summary>
        [Fact]
        public void QuotaIsRead_TheStorageIsCreatedOnNotFound_BadCredentialsAndNoServerGiveTheirStatus()
        {
            using (var standIn = new StandIn())
            {
                IQuotaInformation created = Registered.QuotaProvider(standIn.Settings).GetQuotaInformation(StandIn.UserName, StandIn.Password);
                IQuotaInformation read = Registered.QuotaProvider(standIn.Settings).GetQuotaInformation(StandIn.UserName, StandIn.Password);
                var expected = new object[] { HttpStatusCode.OK, StandIn.Quota, 0UL };
                Assert.Equal(expected, new object[] { created.StatusCode, created.MaxSpace, created.UsedSpace });
                Assert.Equal(expected, new object[] { read.StatusCode, read.MaxSpace, read.UsedSpace });

                Assert.Equal(HttpStatusCode.Unauthorized, Registered.QuotaProvider(standIn.Settings).GetQuotaInformation(StandIn.UserName, "wrong").StatusCode);
                var noServer = new ProgramSettings(new BrandingContainer().GetActiveBranding(), "http://127.0.0.1:1", standIn.Folder);
                Assert.Equal((HttpStatusCode)0, Registered.QuotaProvider(noServer).GetQuotaInformation(StandIn.UserName, StandIn.Password).StatusCode);
            }
        }

        /// <summary>
        /// The checker stores the quota at once and notices a raised one when asked to check. (It
        /// raises QuotaChanged through the UI dispatcher's Invoke, which Mono does not implement, so
        /// no handler is added here.)
        /// </summary>
        [Fact]
        public void QuotaCheckerStoresTheQuota_ARaisedQuotaIsNoticedOnTheNextCheck()
        {
            using (var standIn = new StandIn())
            {
                ProgramSettings settings = standIn.Settings;
                var user = new UserSettings { UserName = StandIn.UserName, Password = StandIn.Password };
                var checker = new QuotaChecker(settings, user, Registered.QuotaProvider(settings), Registered.PersonalAgent(settings), Dispatcher.CurrentDispatcher);
                try
                {
                    checker.Start();
                    Wait.For(() => user.LastQuota == StandIn.Quota);

                    standIn.Server.AddAccount(StandIn.UserName, StandIn.Password, 3 * StandIn.Quota);
                    checker.CheckQuota();
                    Wait.For(() => user.LastQuota == 3 * StandIn.Quota);
                }
                finally
                {
                    checker.Stop();
                }
            }
        }

        /// <summary>
        /// The hashed account id comes from the address in the personal agent context and is
        /// stored in the user settings; bad credentials give none.
        /// </summary>
        [Fact]
        public void HashedAccountIdIsFetchedThroughThePersonalAgentContextAndStored()
        {
            using (var standIn = new StandIn())
            {
                ProgramSettings settings = standIn.Settings;
                HashedAccountIdProvider provider = Registered.HashedAccountIdProvider(settings);
                var user = new UserSettings { UserName = StandIn.UserName, Password = StandIn.Password };

                new HashedAccountIdUpdater(provider, user).Update();

                Wait.For(() => user.HashedUasAccountId != null);
                byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(StandIn.UserName));
                Assert.Equal(string.Concat(hash.Select(b => b.ToString("x2"))), user.HashedUasAccountId);
                Assert.Equal(string.Empty, provider.GetHashedAccountId(StandIn.UserName, "wrong"));
            }
        }

        /// <summary>
        /// A transfer in progress shows the branding's text with its size and progress; a finished
        /// one, succeeded or failed, clears it. Only a succeeded transfer is tracked, with its size
        /// and file extension. (The listener hands the text to the UI thread through WPF, which Mono
        /// lacks, so its UpdateDisplayText is called here.)
        /// </summary>
        [Fact]
        public void TransferProgressTextIsShownUntilTheTransferEnds_ASucceededTransferIsTracked()
        {
            var texts = new TextListener();
            var tracking = new RecordingTracking();
            var transferTracking = new FileTransferTracking(tracking);
            var listener = new FileHttpClientListener(transferTracking, new TimeProvider(), new BrandingContainer().GetActiveBranding(), texts, new ByteUnitsFormatter());
            MethodInfo updateDisplayText = typeof(FileHttpClientListener).GetMethod("UpdateDisplayText", BindingFlags.NonPublic | BindingFlags.Instance);
            var progress = new[]
                {
                    new FileHttpClientProgress("a.pdf", FileHttpClientProgress.TransferMode.Download, FileHttpClientProgress.TransferState.InProgress, 2097152, 524288),
                    new FileHttpClientProgress("a.pdf", FileHttpClientProgress.TransferMode.Download, FileHttpClientProgress.TransferState.Failed, 2097152, 524288),
                    new FileHttpClientProgress("Report.P&DF", FileHttpClientProgress.TransferMode.Upload, FileHttpClientProgress.TransferState.InProgress, 1024, 1024),
                    new FileHttpClientProgress("Report.P&DF", FileHttpClientProgress.TransferMode.Upload, FileHttpClientProgress.TransferState.Succeeded, 1024, 1024),
                };

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                foreach (FileHttpClientProgress step in progress)
                {
                    transferTracking.TrackFileTransfer(step);
                    updateDisplayText.Invoke(listener, new object[] { step });
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "Download 2,00 MB: 25 %", string.Empty, "Upload 1,00 KB: 100 %", string.Empty }, texts.Texts);
            Assert.Equal(new[] { "event.traffic.upload?bytescount=1024&fileext=pdf" }, tracking.Events);
        }

        /// <summary>
        /// The tray menu's view model (SmartDriveSync's ContextMenuViewModel, WPF) shows the text.
        /// </summary>
        private sealed class TextListener : IFileProgressDisplayTextListener
        {
            internal List<string> Texts { get; } = new List<string>();

            public void FileProgressDisplayTextChanged(string newText) => this.Texts.Add(newText);
        }
    }
}
