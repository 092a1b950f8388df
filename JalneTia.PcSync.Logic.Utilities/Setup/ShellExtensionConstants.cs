/*
 * Shared names, class ids, registry roots and file names used to place, register and check the
 * shell extension and its four overlay icon handlers. Values come in 32-bit and 64-bit pairs, so a
 * caller can pick one set for each registry view.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System.Collections.Generic;

    public static class ShellExtensionConstants
    {
        public const string ShellExtensionSubdir = "ShellExtension";
        /// <summary>
        /// The 32-bit and 64-bit builds of the extension binary.
        /// </summary>
        public const string ShellExtensionDllName32 = @"ContosoSyncShellExtension.dll";
        public const string ShellExtensionDllName64 = @"ContosoSyncShellExtension64.dll";

        public const string DestinationFolderInCommon = @"Contoso Sync";
        public const string Regsvr32BinaryName = @"regsvr32.exe";

        /// <summary>
        /// Class ids of the four overlay handlers; IconOverlayHandlers pairs each one with a
        /// display name.
        /// </summary>
        public const string GuidIconOverlayHandlerInsync = @"{02B2B772-B8A8-4DA4-9B18-42551A54A1A8}";
        public const string GuidIconOverlayHandlerSyncing = @"{0575AB16-E932-4160-8936-4DBE195BDBD7}";
        public const string GuidIconOverlayHandlerError = @"{0E9EF89A-96D3-4DE6-B2F8-E9548AA5321E}";
        public const string GuidIconOverlayHandlerInfo = @"{1A4AFFE1-B2F9-483D-B627-D9A339DBFD34}";

        /// <summary>
        /// Every display name keeps the leading space, so handler 1 is " Contoso Sync Overlay 1".
        /// The space sorts these names ahead of names that start with a letter or digit.
        /// </summary>
        public const string DisplayNamePrefix = " Contoso Sync Overlay ";
        public const string DisplayNameIconOverlayHandlerInsync = DisplayNamePrefix + "1";
        public const string DisplayNameIconOverlayHandlerSyncing = DisplayNamePrefix + "2";
        public const string DisplayNameIconOverlayHandlerError = DisplayNamePrefix + "3";
        public const string DisplayNameIconOverlayHandlerInfo = DisplayNamePrefix + "4";

        /// <summary>
        /// The four overlay handlers: COM class id and display name.
        /// </summary>
        public static readonly IDictionary<string, string> IconOverlayHandlers = new Dictionary<string, string>
        {
            { GuidIconOverlayHandlerInsync, DisplayNameIconOverlayHandlerInsync },
            { GuidIconOverlayHandlerSyncing, DisplayNameIconOverlayHandlerSyncing },
            { GuidIconOverlayHandlerError, DisplayNameIconOverlayHandlerError },
            { GuidIconOverlayHandlerInfo, DisplayNameIconOverlayHandlerInfo }
        };

        /// <summary>
        /// Registry roots for the native view. The Wow6432Node variants hold the 32-bit view on
        /// 64-bit Windows.
        /// </summary>
        public const string BaseKeySoftware = @"HKEY_LOCAL_MACHINE\SOFTWARE";
        public const string BaseKeySoftwareWow6432 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node";
        public const string BaseKeyClasses = @"HKEY_CLASSES_ROOT\CLSID";
        public const string BaseKeyClassesWow6432 = @"HKEY_CLASSES_ROOT\Wow6432Node\CLSID";

        public const string ConfigFileName = "Config.json";
        /// <summary>
        /// Expands to the InprocServer32 key under HKEY_CLASSES_ROOT\CLSID for the in-sync handler
        /// only, the key whose default value holds a COM server's DLL path.
        /// </summary>
        public const string RegPathInprocServer32 = BaseKeyClasses + @"\" + GuidIconOverlayHandlerInsync + @"\InprocServer32";

        /// <summary>
        /// The Global\ prefix places the mutex in the global kernel namespace, so it is shared
        /// across user sessions.
        /// </summary>
        public const string ShellInstallationMutexName = @"Global\JalneTiaShellInstallationMutex";
    }
}
