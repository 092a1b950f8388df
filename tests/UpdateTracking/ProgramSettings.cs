using System;
using SharedCode.Interfaces;
using Xunit;

namespace Tests.UpdateTracking
{
    /// <summary>
    /// These tests run alone: under Mono, two threads loading the branding DLL at once now and
    /// then fail (BadImageFormatException, which BrandingContainer swallows), and Tracking's wait
    /// handles are static.
    /// </summary>
    [CollectionDefinition("UpdateTracking", DisableParallelization = true)]
    public class UpdateTrackingCollection
    {
    }

    /// <summary>
    /// The IProgramConfiguration and IApplication that 024 (ProgramConfiguration, SystemApplication,
    /// which need Windows' known folders and an entry assembly, so don't build under Mono) hands the
    /// updater, tracking and its models for a program of version 1.8.0.0 whose Debug_UasUrl,
    /// Debug_RestFsApiUri, Debug_UpdateBaseUrl and Debug_TrackingUrl point at the stand-in: the same
    /// values, built the same way from the branding. RolloutId is kept in memory instead of the
    /// registry. Members none of them read throw.
    /// </summary>
    internal sealed class ProgramSettings : IProgramConfiguration, IApplication
    {
        internal ProgramSettings(IBranding branding, string serverUri, string installedDirPath)
        {
            this.UserAgent = branding.GetBrandingValue<string>("UserAgentPrefix") + "/" + this.ProductVersion;
            this.RestFsXuiAppHeader = branding.GetBrandingValue<string>("RestFsXuiAppHeaderPrefix") + "/" + this.ProductVersion;
            this.UasUrl = serverUri + "/uas";
            this.UasServiceId = branding.GetBrandingValue<string>("UasServiceId");
            this.UasSmartdriveServiceId = branding.GetBrandingValue<string>("UasSmartdriveServiceId");
            this.RestFsApiKey = branding.GetBrandingValue<string>("RestFsApiKey");
            this.RestFsApiUri = serverUri;
            this.UpdateBaseUrl = serverUri + "/update/";
            this.TrackingUrl = serverUri + "/track/s";
            this.UpdatePackageFolderPath = installedDirPath + @"Updates\";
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
        public string RestFsShareUriFormat => throw new NotSupportedException();
        public string SyncFolderPath => throw new NotSupportedException();
        public string UserDataFolderPath => throw new NotSupportedException();
        public bool IsSetSysTrayIconEnabled => throw new NotSupportedException();
        public bool IsShellExtensionPipeEnabled => throw new NotSupportedException();
        public bool IsInstalledProductFound => throw new NotSupportedException();
        public string FoundInstalledProductVersion => throw new NotSupportedException();
        public string FoundInstalledProductExeName => throw new NotSupportedException();
        public string SyncFileTransferDirPath => throw new NotSupportedException();
        public bool AutoStart { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayCount { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int ShellExtGuidelineDisplayMaximum => throw new NotSupportedException();
        public int CurrentUpdateViewVersion => throw new NotSupportedException();
        public int UpdateViewVersionReadByUser { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string HockeyAppId => throw new NotSupportedException();
        public string HockeyAppUniqueId { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public bool SendErrorReport { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public int TrafficControlBaseIntervalMillis => 200;
        public int TrafficControlMaximumStep => 8;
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
        public string RunningDirPath => throw new NotSupportedException();
        public bool IsRunningFromSetupDir => throw new NotSupportedException();
        public bool IsRunningAsInstalled => throw new NotSupportedException();
    }
}
