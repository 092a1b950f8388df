using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CommunicationDefinitions.Interfaces;
using JalneTia.Communication.RestFs;
using JalneTia.Communication.RestFs.Session;
using JalneTia.PcSync.Logic.Utilities.Json;
using SharedCode.Interfaces;
using SmartDriveSync.Models;
using Tests.RestFs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The IProgramConfiguration and IApplication that SmartDriveSync (ProgramConfiguration, SystemApplication,
    /// which read Windows' known folders and registry, so don't run under Mono) hands the program's
    /// parts, for a program of version 1.8.0.0 whose Debug_ registry values point at the stand-in
    /// server: the same values, built the same way from the branding, with the folders below the
    /// test's folder (the sync folder in a folder named "C:", see SyncedAccount). RolloutId is kept
    /// in memory instead of the registry, and error reports are off. Members nothing reads throw.
    /// </summary>
    internal sealed class ProgramSettings : IProgramConfiguration, IApplication
    {
        internal ProgramSettings(IBranding branding, string serverUri, string folder)
        {
            this.UserAgent = branding.GetBrandingValue<string>("UserAgentPrefix") + "/" + this.ProductVersion;
            this.RestFsXuiAppHeader = branding.GetBrandingValue<string>("RestFsXuiAppHeaderPrefix") + "/" + this.ProductVersion;
            this.UasUrl = serverUri + "/uas";
            this.UasServiceId = branding.GetBrandingValue<string>("UasServiceId");
            this.UasSmartdriveServiceId = branding.GetBrandingValue<string>("UasSmartdriveServiceId");
            this.RestFsApiKey = branding.GetBrandingValue<string>("RestFsApiKey");
            this.RestFsApiUri = serverUri;
            this.RestFsShareUriFormat = branding.GetBrandingValue<string>("RestFsShareUriFormat");
            this.UpdateBaseUrl = serverUri + "/update/";
            this.TrackingUrl = serverUri + "/track/s";
            this.UpdatePackageFolderPath = folder + @"\Updates\";
            this.SyncFolderPath = Path.Combine(folder, "C:", branding.GetBrandingValue<string>("DefaultSyncDirName"));
            this.UserDataFolderPath = Path.Combine(folder, "UserData") + @"\";
            this.SyncFileTransferDirPath = Path.Combine(folder, "SyncTransfer") + @"\";
        }

        public string UserAgent { get; }
        public string UpdateBaseUrl { get; }
        public string TrackingUrl { get; }
        public string UpdatePackageFolderPath { get; }
        public int UpdateCheckInterval { get; set; } = 3600000;
        public int RolloutId { get; set; }
        public double? UpdateTestId { get; set; }
        public string ProductVersion => "1.8.0.0";

        public string UasUrl { get; }
        public string UasServiceId { get; }
        public string UasSmartdriveServiceId { get; }
        public string RestFsApiKey { get; }
        public string RestFsApiUri { get; }
        public string RestFsXuiAppHeader { get; }
        public string RestFsShareUriFormat { get; }
        public string SyncFolderPath { get; }
        public string UserDataFolderPath { get; }
        public string SyncFileTransferDirPath { get; }
        public bool SendErrorReport { get; set; }
        public int TrafficControlBaseIntervalMillis => 200;
        public int TrafficControlMaximumStep => 8;
        public string RunningDirPath => AppDomain.CurrentDomain.BaseDirectory;

        public bool IsSetSysTrayIconEnabled => throw new NotSupportedException();
        public bool IsShellExtensionPipeEnabled => throw new NotSupportedException();
        public bool IsInstalledProductFound => throw new NotSupportedException();
        public string FoundInstalledProductVersion => throw new NotSupportedException();
        public string FoundInstalledProductExeName => throw new NotSupportedException();
        public bool AutoStart { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayCount { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayMaximum => throw new NotSupportedException();
        public int CurrentUpdateViewVersion => throw new NotSupportedException();
        public int UpdateViewVersionReadByUser { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string HockeyAppId => throw new NotSupportedException();
        public string HockeyAppUniqueId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public void DeleteEntries() => throw new NotSupportedException();
        public void CreateEntries() => throw new NotSupportedException();

        public string ProductName => throw new NotSupportedException();
        public string ProposedInstalledDirPath => throw new NotSupportedException();
        public string ProposedInstalledExePath => throw new NotSupportedException();
        public string LongName => throw new NotSupportedException();
        public string CompanyName => throw new NotSupportedException();
        public string Copyright => throw new NotSupportedException();
        public string Description => throw new NotSupportedException();
        public string RunningExeName => throw new NotSupportedException();
        public bool IsRunningFromSetupDir => throw new NotSupportedException();
        public bool IsRunningAsInstalled => throw new NotSupportedException();
    }

    /// <summary>
    /// The user settings kept in memory; SmartDriveSync's UserConfiguration keeps them in the registry, with
    /// the password under a key made from Windows' volume serial and account SID.
    /// </summary>
    internal sealed class UserSettings : IUserConfiguration
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public ulong LastQuota { get; set; }
        public string HashedUasAccountId { get; set; }
    }

    /// <summary>
    /// SmartDriveSync's services that run under Mono, built as App.xaml.cs registers them.
    /// </summary>
    internal static class Registered
    {
        internal static SessionManager SessionManager(IProgramConfiguration settings)
        {
            return new SessionManager(settings.UasUrl, settings.UasSmartdriveServiceId);
        }

        internal static RestFsQuotaProvider QuotaProvider(IProgramConfiguration settings, ITrackingService tracking = null)
        {
            return new RestFsQuotaProvider(settings, SessionManager(settings), tracking ?? new RecordingTracking());
        }

        internal static IPersonalAgentContextService PersonalAgent(IProgramConfiguration settings)
        {
            return new PersonalAgentContextService(settings.UasUrl, settings.UasServiceId, settings.UserAgent, settings.UserAgent);
        }

        internal static HashedAccountIdProvider HashedAccountIdProvider(IProgramConfiguration settings)
        {
            return new HashedAccountIdProvider(PersonalAgent(settings), new JsonService(), settings.UserAgent);
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// Polls the condition until it holds, for 30 seconds at most.
        /// </summary>
        internal static void For(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
