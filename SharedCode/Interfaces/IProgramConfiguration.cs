/*
 * Exposes program-wide settings: service URLs and identifiers, folder paths for sync, user data
 * and update packages, update and tracking settings, feature switches, details of a found
 * installed product, and traffic-control timing values. Most members are read-only, while
 * AutoStart, RolloutId, ShellExtGuidelineDisplayCount, UpdateViewVersionReadByUser,
 * HockeyAppUniqueId and SendErrorReport can also be set. DeleteEntries and CreateEntries manage
 * stored entries.
 */
namespace SharedCode.Interfaces
{
    public interface IProgramConfiguration
    {
        string UasUrl { get; }
        string UasServiceId { get; }
        string UasSmartdriveServiceId { get; }
        string RestFsApiKey { get; }
        string RestFsApiUri { get; }
        string RestFsXuiAppHeader { get; }
        string RestFsShareUriFormat { get; }
        string UserAgent { get; }
        string SyncFolderPath { get; }
        string UserDataFolderPath { get; }
        string UpdatePackageFolderPath { get; }
        int UpdateCheckInterval { get; }
        string UpdateBaseUrl { get; }
        string TrackingUrl { get; }
        bool IsSetSysTrayIconEnabled { get; }
        bool IsShellExtensionPipeEnabled { get; }
        bool IsInstalledProductFound { get; }
        string FoundInstalledProductVersion { get; }
        string FoundInstalledProductExeName { get; }
        string SyncFileTransferDirPath { get; }
        bool AutoStart { get; set; }
        int RolloutId { get; set; }
        int ShellExtGuidelineDisplayCount { get; set; }
        int ShellExtGuidelineDisplayMaximum { get; }
        int CurrentUpdateViewVersion { get; }
        int UpdateViewVersionReadByUser { get; set; }
        /// <summary>
        /// Nullable, so callers must handle the case where no test id is set.
        /// </summary>
        double? UpdateTestId { get; }
        string HockeyAppId { get; }
        string HockeyAppUniqueId { get; set; }
        bool SendErrorReport { get; set; }
        int TrafficControlBaseIntervalMillis { get; }
        int TrafficControlMaximumStep { get; }
        void DeleteEntries();
        void CreateEntries();
    }
}
