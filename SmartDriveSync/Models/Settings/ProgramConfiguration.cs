/*
 * Builds the application's configuration in the constructor: service endpoints, update settings
 * and identifiers come from branding, and per-user registry values named Debug_… can replace them;
 * it also derives folder paths and header strings and detects an installed copy from the per-user
 * uninstall entry. Most settable properties go to the registry on every get and set instead of
 * caching, so writes from InstallationManager are visible at once. CreateEntries writes the
 * uninstall entry and FullProductVersion; a later construction reads that DisplayVersion and
 * UninstallString to set IsInstalledProductFound and the exe name. DeleteEntries removes the Run
 * value, the uninstall entry and the whole product key.
 */
using Microsoft.Win32;
using NLog;
using SharedCode.Interfaces;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using SmartDriveSync.Interfaces;
using JalneTia.PcSync.Logic.Sync.Core;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;

namespace SmartDriveSync.Models.Settings
{
    /// <summary>
    /// Settings read from branding with per-user registry overrides, plus values stored under
    /// HKCU\Software\&lt;ProductName&gt;.
    /// </summary>
    public class ProgramConfiguration : IProgramConfiguration
    {
        /// <summary>
        /// Each folder name is appended to ProposedInstalledDirPath with a trailing backslash; for
        /// example C:\App\ gives C:\App\UserData\, C:\App\Updates\ and C:\App\Transfer\.
        /// </summary>
        private const string UserDataFolderName = "UserData";
        private const string SyncFileTransferFolderName = "Transfer";
        private const string UpdatePackageFolderName = "Updates";

        /// <summary>
        /// These overrides are read only once, in the constructor, so changing one takes effect at
        /// the next construction.
        /// </summary>
        private const string RegnameDebugUasUrl = "Debug_UasUrl";
        private const string RegnameDebugUasServiceId = "Debug_UasServiceId";
        private const string RegnameDebugUasSmartdriveServiceId = "Debug_UasSmartdriveServiceId";
        
        private const string RegnameDebugRestFsApiKey = "Debug_RestFsApiKey";
        private const string RegnameDebugRestFsApiUri = "Debug_RestFsApiUri";
        private const string RegnameDebugRestFsShareUriFormat = "Debug_RestFsShareUriFormat";

        private const string RegnameDebugUpdateBaseUrl = "Debug_UpdateBaseUrl";
        private const string RegnameDebugTrackingUrl = "Debug_TrackingUrl";
        /// <summary>
        /// Read as an int number of milliseconds; unlike the names above it has no branding
        /// fallback, only a fixed default.
        /// </summary>
        private const string RegnameUpdateCheckInterval = "UpdateCheckInterval";
        private const string RegNameSetSysTrayIconEnabled = "SetSysTrayIconEnabled";
        private const string RegNameShellExtensionPipeEnabled = "ShellExtensionPipeEnabled";

        /// <summary>
        /// The values below are read and written on each property access, so they always reflect
        /// the current registry contents.
        /// </summary>
        private const string RegnameShellExtGuidelineDisplayCount = "ShellExtGuidelineDisplayCount";
        private const string RegnameRolloutId = "RolloutId";
        private const string RegnameUpdateTestId = "UpdateTestId";
        private const string RegnameHockeyAppUniqueId = "HockeyAppUniqueId";
        private const string RegnameSendErrorReport = "SendErrorReport";
        private const string RegnameUpdateViewVersionReadByUser = "UpdateViewVersionReadByUser";

        /// <summary>
        /// Both keys live under HKEY_CURRENT_USER, so autostart and the Add/Remove Programs entry
        /// apply only to the current user.
        /// </summary>
        private const string RegKeyRun = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RegKeyUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBranding branding;
        private readonly IApplication application;
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; for example ProductName "Sync" gives Software\Sync.
        /// </summary>
        private readonly string regKeyName;
        /// <summary>
        /// The value name used in the Run key, equal to ProductName.
        /// </summary>
        private readonly string regNameRun;

        public ProgramConfiguration(IApplication application, IBranding branding)
        {
            Logger.Info("+++");
            this.branding = branding;
            this.application = application;
            // The key name depends on ProductName, so a product rename moves every stored setting
            // to a new key.
            regKeyName = @"Software\" + this.application.ProductName;
            regNameRun = this.application.ProductName;

            // InstallationManager shows the shell extension guideline only while
            // ShellExtGuidelineDisplayCount stays below this value.
            ShellExtGuidelineDisplayMaximum = 3;

            // The product key is created when it does not exist yet, so a first run reads the
            // branding defaults for the endpoint and update values.
            var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
            // When CreateSubKey returns null, none of the values below are assigned, so the
            // strings stay null, UpdateCheckInterval stays 0 and both bools stay false.
            if (registryKey != null)
            {
                UasUrl = SystemRegistry.GetStringValue(registryKey, RegnameDebugUasUrl, this.branding.GetBrandingValue<string>("UasUrl"));
                UasServiceId = SystemRegistry.GetStringValue(registryKey, RegnameDebugUasServiceId,
                        this.branding.GetBrandingValue<string>("UasServiceId"));
                UasSmartdriveServiceId = SystemRegistry.GetStringValue(registryKey, RegnameDebugUasSmartdriveServiceId, this.branding.GetBrandingValue<string>("UasSmartdriveServiceId"));

                RestFsApiKey = SystemRegistry.GetStringValue(registryKey, RegnameDebugRestFsApiKey, this.branding.GetBrandingValue<string>("RestFsApiKey"));
                RestFsApiUri = SystemRegistry.GetStringValue(registryKey, RegnameDebugRestFsApiUri, this.branding.GetBrandingValue<string>("RestFsApiUri"));
                RestFsShareUriFormat = SystemRegistry.GetStringValue(registryKey, RegnameDebugRestFsShareUriFormat, this.branding.GetBrandingValue<string>("RestFsShareUriFormat"));

                IsSetSysTrayIconEnabled = SystemRegistry.GetBoolValue(registryKey, RegNameSetSysTrayIconEnabled, true);
                IsShellExtensionPipeEnabled = SystemRegistry.GetBoolValue(registryKey, RegNameShellExtensionPipeEnabled, true);

                UpdateBaseUrl = SystemRegistry.GetStringValue(registryKey, RegnameDebugUpdateBaseUrl, this.branding.GetBrandingValue<string>("UpdateBaseUrl"));
                Logger.Debug("update base url: " + UpdateBaseUrl);
                // Default is 3,600,000 ms, which is one hour.
                UpdateCheckInterval = SystemRegistry.GetIntValue(registryKey, RegnameUpdateCheckInterval, 3600000);
                TrackingUrl = SystemRegistry.GetStringValue(registryKey, RegnameDebugTrackingUrl, this.branding.GetBrandingValue<string>("TrackingUrl"));
                // Only this constructor uses this handle; every property below opens its own key.
                registryKey.Close();
            }

            // Empty when the uninstall entry or its DisplayVersion is missing.
            FoundInstalledProductVersion = GetInstalledProductVersion();
            // "Installed" means only that the per-user uninstall entry has a non-empty
            // DisplayVersion.
            IsInstalledProductFound = FoundInstalledProductVersion.Length > 0;
            // The exe name is only looked up when a version was found, so it is empty for a first
            // install.
            FoundInstalledProductExeName = IsInstalledProductFound ? GetFoundInstalledProductExeName() : string.Empty;

            // Sets SyncFolderPath, the only property here with a private setter.
            SyncFolderPathInitialize();
            // These paths are simple concatenations, so ProposedInstalledDirPath has to end with a
            // backslash.
            UserDataFolderPath = this.application.ProposedInstalledDirPath + UserDataFolderName + @"\";
            UpdatePackageFolderPath = this.application.ProposedInstalledDirPath + UpdatePackageFolderName + @"\";
            // The version comes from the running executable's file version information, not from
            // application.ProductVersion.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);

            // For example prefix "Agent" and product version 1.2.3 give "Agent/1.2.3"; the
            // invariant culture keeps the formatting fixed.
            UserAgent = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", this.branding.GetBrandingValue<string>("UserAgentPrefix"), fileVersionInfo.ProductVersion);
            // Same "prefix/version" format as UserAgent, with its own branding prefix.
            RestFsXuiAppHeader = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", this.branding.GetBrandingValue<string>("RestFsXuiAppHeaderPrefix"), fileVersionInfo.ProductVersion);

            SyncFileTransferDirPath = this.application.ProposedInstalledDirPath + SyncFileTransferFolderName + @"\";

            // Taken from branding alone, with no registry override, unlike HockeyAppUniqueId,
            // which is stored per user.
            HockeyAppId = this.branding.GetBrandingValue<string>("HockeyAppId");

            // InstallationManager shows the update view at start while UpdateViewVersionReadByUser
            // is below this; raising it to 4 makes users who have read version 3 see the view
            // again.
            CurrentUpdateViewVersion = 3;
            
            Logger.Info("---");
        }
        
        /// <summary>
        /// These get-only properties are fixed after construction and are not refreshed when the
        /// registry changes later.
        /// </summary>
        public string UasUrl { get; }
        public string UasServiceId { get; }
        public string UasSmartdriveServiceId { get; }
        public string RestFsApiKey { get; }
        public string RestFsApiUri { get; }
        public string RestFsXuiAppHeader { get; }
        public string RestFsShareUriFormat { get; }
        public string UserAgent { get; }
        public string SyncFolderPath { get; private set; }
        public string UserDataFolderPath { get; }
        public string UpdatePackageFolderPath { get; }
        public int UpdateCheckInterval { get; }
        public string UpdateBaseUrl { get; }
        public string TrackingUrl { get; }
        public bool IsSetSysTrayIconEnabled { get; }
        public bool IsShellExtensionPipeEnabled { get; }
        /// <summary>
        /// Reflects the registry at construction time; a later CreateEntries or DeleteEntries does
        /// not change it.
        /// </summary>
        public bool IsInstalledProductFound { get; }
        public string FoundInstalledProductVersion { get; }
        public string FoundInstalledProductExeName { get; }
        public string SyncFileTransferDirPath { get; }
        public int CurrentUpdateViewVersion { get; }

        /// <summary>
        /// Autostart is a value named ProductName in the Run key holding the quoted exe path plus
        /// /autostart, for example "C:\App\Sync.exe" /autostart.
        /// </summary>
        public bool AutoStart
        {
            get
            {
                Logger.Info("+++");
                bool isAutoStartSet = false;
                // Reading has a side effect: it creates the Run key when missing and rewrites an
                // existing entry to point at the current exe path.
                using (var registryKey = Registry.CurrentUser.CreateSubKey(RegKeyRun))
                {
                    // The null-conditional covers a null key, and a missing value leaves the
                    // result false without writing anything.
                    if (registryKey?.GetValue(regNameRun) != null)
                    {
                        isAutoStartSet = true;
                        string appPath = "\"" + application.ProposedInstalledExePath + "\"" + " /autostart";
                        registryKey.SetValue(regNameRun, appPath);
                        registryKey.Close();
                    }
                }

                Logger.Info("---");
                return isAutoStartSet;
            }
            set
            {
                Logger.Info("+++");
                // Unlike the getter, this key is closed manually rather than by a using block.
                var registryKey = Registry.CurrentUser.CreateSubKey(RegKeyRun);
                if (registryKey != null)
                {
                    // False deletes the value only when present, so turning off an autostart that
                    // was never set does not throw.
                    if (!value)
                    {
                        if (registryKey.GetValue(regNameRun) != null)
                        {
                            registryKey.DeleteValue(regNameRun);
                        }
                    }
                    else
                    {
                        // True always overwrites, so the stored path follows the current
                        // ProposedInstalledExePath.
                        string appPath = "\"" + application.ProposedInstalledExePath + "\"" + " /autostart";
                        registryKey.SetValue(regNameRun, appPath);
                    }
                    registryKey.Close();
                }
                Logger.Info("---");
            }
        }

        /// <summary>
        /// Missing key or value reads as 0; the setter passes an int, which the registry stores as
        /// a DWORD, so the getter's cast matches what the setter writes.
        /// </summary>
        public int ShellExtGuidelineDisplayCount
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                if (registryKey != null)
                {
                    // The cast assumes a DWORD value; a value stored as a different registry type
                    // throws InvalidCastException.
                    int value = (int)registryKey.GetValue(RegnameShellExtGuidelineDisplayCount, 0);
                    registryKey.Close();
                    return value;
                }
                // A missing product key counts as zero displays, so the guideline dialog is
                // allowed.
                return 0;
            }
            set
            {
                var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (registryKey != null)
                {
                    registryKey.SetValue(RegnameShellExtGuidelineDisplayCount, value);
                    registryKey.Close();
                }
            }
        }

        public int ShellExtGuidelineDisplayMaximum { get; }

        /// <summary>
        /// Same pattern as ShellExtGuidelineDisplayCount: 0 when the key or value is missing,
        /// stored as a DWORD on set.
        /// </summary>
        public int RolloutId
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                if (registryKey != null)
                {
                    int value = (int)registryKey.GetValue(RegnameRolloutId, 0);
                    registryKey.Close();
                    return value;
                }
                return 0;
            }
            set
            {
                var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (registryKey != null)
                {
                    registryKey.SetValue(RegnameRolloutId, value);
                    registryKey.Close();
                }
            }
        }

        /// <summary>
        /// Read-only; null when the key or value is missing, empty or not a number.
        /// NumberStyles.Any with the invariant culture takes "0.5" but not "0,5".
        /// </summary>
        public double? UpdateTestId
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                double? retVal = null;
                if (registryKey != null)
                {
                    // The as-cast gives null for a value stored as a non-string type, and that
                    // also ends up as null.
                    string stringValue = registryKey.GetValue(RegnameUpdateTestId) as string;
                    // The key is closed before parsing, so a parse failure leaves no handle open.
                    registryKey.Close();
                    if (string.IsNullOrEmpty(stringValue))
                    {
                        return null;
                    }
                    double doubleValue;
                    if (double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        retVal = doubleValue;
                    }
                }
                return retVal;
            }
        }

        public string HockeyAppId { get; }

        /// <summary>
        /// Returns string.Empty only when the product key itself is missing.
        /// </summary>
        public string HockeyAppUniqueId
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                if (registryKey != null)
                {
                    // With no default given, a missing value comes back as whatever SystemRegistry
                    // returns without one.
                    var id = SystemRegistry.GetStringValue(registryKey, RegnameHockeyAppUniqueId);
                    registryKey.Close();
                    return id;
                }
                return string.Empty;
            }
            set
            {
                var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (registryKey != null)
                {
                    // The value is written as given.
                    registryKey.SetValue(RegnameHockeyAppUniqueId, value);
                    registryKey.Close();
                }
            }
        }

        /// <summary>
        /// False both when the key is missing and when the value is missing, so error reports are
        /// off until explicitly turned on.
        /// </summary>
        public bool SendErrorReport
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                if (registryKey != null)
                {
                    bool value = SystemRegistry.GetBoolValue(registryKey, RegnameSendErrorReport, false);
                    registryKey.Close();
                    return value;
                }
                return false;
            }
            set
            {
                var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (registryKey != null)
                {
                    // Stored explicitly as a DWORD 1 or 0, matching how GetBoolValue reads it.
                    registryKey.SetValue(RegnameSendErrorReport, value ? 1 : 0, RegistryValueKind.DWord);
                    registryKey.Close();
                }
            }
        }

        /// <summary>
        /// Fixed values; they are never read from the registry.
        /// </summary>
        public int TrafficControlBaseIntervalMillis 
        {
            // The property has no setter.
            get
            {
                return 200;
            }
        }

        public int TrafficControlMaximumStep
        {
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// The default of 0 is below any CurrentUpdateViewVersion above 0, so a fresh profile sees
        /// the update view once.
        /// </summary>
        public int UpdateViewVersionReadByUser
        {
            get
            {
                var registryKey = Registry.CurrentUser.OpenSubKey(regKeyName);
                if (registryKey != null)
                {
                    int value = (int)registryKey.GetValue(RegnameUpdateViewVersionReadByUser, 0);
                    registryKey.Close();
                    return value;
                }
                return 0;
            }
            set
            {
                var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (registryKey != null)
                {
                    registryKey.SetValue(RegnameUpdateViewVersionReadByUser, value);
                    registryKey.Close();
                }
            }
        }

        /// <summary>
        /// Writes the per-user entry for Add/Remove Programs; registry failures are logged and
        /// never thrown.
        /// </summary>
        public void CreateEntries()
        {
            Logger.Debug("creating registry entries ...");

            // Quoting keeps paths that contain spaces intact, for example "C:\Program
            // Files\App\App.exe".
            var appPath = "\"" + application.ProposedInstalledExePath + "\"";

            try
            {
                var uninstallSubkey = Registry.CurrentUser.CreateSubKey(RegKeyUninstall);
                // A null key ends the method without logging and without writing
                // FullProductVersion.
                if (null == uninstallSubkey)
                {
                    return;
                }
                // The old entry is removed before it is rewritten, so values left by an earlier
                // version do not remain.
                uninstallSubkey.DeleteSubKey(application.ProductName, false);

                var appSubkey = uninstallSubkey.CreateSubKey(application.ProductName);
                // The parent key can be closed here because appSubkey is an independent handle.
                uninstallSubkey.Close();
                if (appSubkey == null)
                {
                    return;
                }
                appSubkey.SetValue("DisplayIcon", appPath, RegistryValueKind.String);
                // For example LongName "Smart Sync" and version 1.2.3 give "Smart Sync 1.2.3".
                appSubkey.SetValue("DisplayName", application.LongName + " " + application.ProductVersion, RegistryValueKind.String);
                // This is the value GetInstalledProductVersion reads on the next construction and
                // that InstallationManager compares against the setup's version.
                appSubkey.SetValue("DisplayVersion", application.ProductVersion, RegistryValueKind.String);
                // These DWORD flags tell Windows to offer no Modify or Repair option for the
                // entry.
                appSubkey.SetValue("NoModify", 1, RegistryValueKind.DWord);
                appSubkey.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                appSubkey.SetValue("Publisher", application.CompanyName, RegistryValueKind.String);
                // GetExeNameFromUninstallString depends on this quoted path followed by "
                // /uninstall"; changing the format breaks exe name detection.
                appSubkey.SetValue("UninstallString", appPath + " /uninstall", RegistryValueKind.String);
                appSubkey.Close();

                // every time, as this might be an 'update' and the display version is not decisive
                SetProductVersionForCompatibility();
            }
            catch (Exception e)
            {
                // Only the message is logged, and any steps after the failing call are skipped.
                Logger.Debug("registry operation failed: " + e.Message);
            }
        }

        /// <summary>
        /// Removes the per-user registry state created by CreateEntries and the property setters.
        /// </summary>
        public void DeleteEntries()
        {
            Logger.Debug("deleting registry entries ...");

            // Goes through the AutoStart setter so the Run entry is removed before the product
            // keys.
            AutoStart = false;
            // The two try blocks are separate, so a failure removing the uninstall entry still
            // lets the product key tree be removed.
            try
            {
                var uninstallSubkey = Registry.CurrentUser.OpenSubKey(RegKeyUninstall, true); // true to allow writing
                if (uninstallSubkey != null)
                {
                    uninstallSubkey.DeleteSubKey(application.ProductName, false);
                    uninstallSubkey.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Debug("registry operation failed: " + e.Message);
            }

            try
            {
                // Removes every stored setting, including the error-report choice and the
                // HockeyApp id.
                Registry.CurrentUser.DeleteSubKeyTree(regKeyName);
            }
            catch (Exception e)
            {
                // A product key that no longer exists also lands here and is only logged.
                Logger.Debug("registry operation failed: " + e.Message);
            }
        }

        private void SyncFolderPathInitialize()
        {
            var fsHelper = new FileSystemHelper();
            
            // Major version 6 or above takes the user profile folder; older systems use Documents.
            var userHomeDir = Environment.OSVersion.Version.Major >= 6
                ? fsHelper.GetUserDirectoryPath()
                : fsHelper.GetUserDocumentsDirectoryPath();

            SyncFolderPath = userHomeDir + @"\" + branding.GetBrandingValue<string>("DefaultSyncDirName");
        }

        /// <summary>
        /// Returns a read-only handle to this product's uninstall entry, or null when either level
        /// is missing; the caller must close it.
        /// </summary>
        private RegistryKey GetOurProductMsRegSubkey()
        {
            var uninstallSubkey = Registry.CurrentUser.OpenSubKey(RegKeyUninstall);
            if (uninstallSubkey == null)
            {
                return null;
            }

            RegistryKey subkey = uninstallSubkey.OpenSubKey(application.ProductName);
            // Closing the parent leaves the returned child key open.
            uninstallSubkey.Close();
            return subkey;
        }

        private string GetInstalledProductVersion()
        {
            RegistryKey subkey = GetOurProductMsRegSubkey();
            if (subkey == null)
            {
                return string.Empty;
            }

            // Passing string.Empty as the default gives the empty value the constructor uses as
            // "not installed".
            string value = SystemRegistry.GetStringValue(subkey, "DisplayVersion", string.Empty);
            subkey.Close();
            return value;
        }

        /// <summary>
        /// For example "\"C:\\App\\Sync.exe\" /uninstall" becomes Sync.exe. The quote strip assumes
        /// the string also ends with a quote.
        /// </summary>
        private string GetExeNameFromUninstallString(string uninstString)
        {
            // Ordinal comparison, so only the exact lowercase suffix written by CreateEntries is
            // removed; any other string is just trimmed.
            if (uninstString.EndsWith("/uninstall", StringComparison.Ordinal))
            {
                uninstString = uninstString.Substring(0, uninstString.Length - "/uninstall".Length);
            }
            uninstString = uninstString.Trim();
            // Single quotes are accepted as well as double quotes.
            if (uninstString.StartsWith("\"", StringComparison.Ordinal) || uninstString.StartsWith("'", StringComparison.Ordinal))
            {
                // A lone quote character (length 1) is left as it is instead of being cut.
                if (uninstString.Length >= 2) // start and end quote
                {
                    uninstString = uninstString.Substring(1, uninstString.Length - 2);
                }
            }
            // Keeps the text after the last separator, so "C:\App\Sync.exe" becomes Sync.exe and
            // an empty string stays empty.
            return Path.GetFileName(uninstString);
        }

        private string GetFoundInstalledProductExeName()
        {
            RegistryKey subkey = GetOurProductMsRegSubkey();
            if (subkey == null)
            {
                return string.Empty;
            }
            
            // A missing UninstallString becomes empty, which passes through the parser and gives
            // an empty exe name.
            string uninstallString = SystemRegistry.GetStringValue(subkey, "UninstallString", string.Empty);
            subkey.Close();
            return GetExeNameFromUninstallString(uninstallString);
        }

        /// <summary>
        /// Writes FullProductVersion under the product's own key next to the uninstall entry.
        /// </summary>
        private void SetProductVersionForCompatibility()
        {
            // CreateSubKey makes this work even when the product key was deleted or never created.
            var registryKey = Registry.CurrentUser.CreateSubKey(regKeyName);
            if (registryKey == null)
            {
                return;
            }
            registryKey.SetValue("FullProductVersion", application.ProductVersion);
            registryKey.Close();

        }
    }
}
