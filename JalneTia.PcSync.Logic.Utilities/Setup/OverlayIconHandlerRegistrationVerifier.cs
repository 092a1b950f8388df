/*
 * Checks, without writing anything, whether the registry holds every entry Explorer needs to load
 * a shell icon overlay handler. VerifyRegistrationForOverlayIconHandler asks the process service
 * for the OS bitness and runs the single-view check once on a 32-bit OS, or twice on a 64-bit OS
 * (native view, then Wow6432Node). It stops at the first view that fails. Each single-view check
 * reads through the registry service in a fixed order: InprocServer32 path, ThreadingModel,
 * overlay identifier, then the Approved entry. Every string comparison is ordinal and
 * case-insensitive, and each failure is logged with its reason before false is returned.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;

    using Contracts.Processes;
    using Contracts.Registry;

    using NLog;

    /// <summary>
    /// Checks the registry entries Explorer needs to load an overlay icon handler.
    /// </summary>
    public class OverlayIconHandlerRegistrationVerifier : IOverlayIconHandlerRegistrationVerifier
    {
        /// <summary>
        /// Shared by all instances; methods log "+++" on entry and "---" with the outcome on exit.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used only to decide whether one registry view or two must be checked.
        /// </summary>
        private readonly IProcessService processService;

        /// <summary>
        /// All reads go through this service, with full key paths that start with the hive name.
        /// </summary>
        private readonly IRegistryService registryService;

        public OverlayIconHandlerRegistrationVerifier(IRegistryService registryService, IProcessService processService)
        {
            this.registryService = registryService;
            this.processService = processService;
        }

        /// <summary>
        /// On a 32-bit OS destinationPathExisting64 is never read; the native view is checked
        /// against destinationPathExisting32 instead.
        /// </summary>
        public bool VerifyRegistrationForOverlayIconHandler(string guidString, string displayName, string destinationPathExisting64, string destinationPathExisting32)
        {
            Logger.Debug("+++");

            // A 64-bit system needs both the native and the Wow6432Node registration, each
            // pointing to its own binary; either missing fails the whole check.
            if (this.processService.Is64BitOperatingSystem())
            {
                // Native 64-bit view first; if it fails, the Wow6432Node view is not examined at
                // all.
                if (!this.VerifyRegistrationForSingleOverlayIconHandler(guidString, displayName, @"HKEY_LOCAL_MACHINE\SOFTWARE", @"HKEY_CLASSES_ROOT\CLSID", destinationPathExisting64))
                {
                    Logger.Debug("--- false; Not registered (64 bit): " + guidString);
                    return false;
                }

                Logger.Debug("Registered (64 bit): " + guidString);

                if (!this.VerifyRegistrationForSingleOverlayIconHandler(guidString, displayName, @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node", @"HKEY_CLASSES_ROOT\Wow6432Node\CLSID", destinationPathExisting32))
                {
                    Logger.Debug("--- false; Not registered (WOW6432): " + guidString);
                    return false;
                }

                Logger.Debug("Registered (WOW6432): " + guidString);
            }
            else
            {
                // Same native key paths as the 64-bit case, but expected to point at the 32-bit
                // binary.
                if (!this.VerifyRegistrationForSingleOverlayIconHandler(guidString, displayName, @"HKEY_LOCAL_MACHINE\SOFTWARE", @"HKEY_CLASSES_ROOT\CLSID", destinationPathExisting32))
                {
                    Logger.Debug("--- false; Not registered (32 bit): " + guidString);
                    return false;
                }

                Logger.Debug("Registered (32 bit): " + guidString);
            }

            Logger.Debug("--- true");
            return true;
        }

        /// <summary>
        /// Every entry must be present and match; any read failure counts as not registered.
        /// </summary>
        public bool VerifyRegistrationForSingleOverlayIconHandler(string guidString, string displayName, string baseKeySoftware, string baseKeyClasses, string binaryPath)
        {
            Logger.Debug("+++");

            Logger.Debug("Checking for " + guidString);

            try
            {
                // With baseKeyClasses "HKEY_CLASSES_ROOT\CLSID", the key becomes
                // "HKEY_CLASSES_ROOT\CLSID\" + guidString + "\InprocServer32", so guidString must
                // already carry whatever braces the registry key uses.
                var inprocServer32KeyPath = baseKeyClasses + "\\" + guidString + "\\InprocServer32";
                // The empty value name reads the key's default value, which holds the binary path.
                var inprocServer32Value = this.registryService.GetStringValue(inprocServer32KeyPath, string.Empty);
                if (string.IsNullOrEmpty(inprocServer32Value))
                {
                    Logger.Debug("--- false; Setting for InprocServer32 missing");
                    return false;
                }

                // Only letter case is ignored; a path written with different separators or a
                // trailing backslash counts as incorrect.
                if (!string.Equals(inprocServer32Value, binaryPath, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Debug("--- false; Setting for InprocServer32 incorrect: " + inprocServer32Value);
                    return false;
                }

                // A missing ThreadingModel fails the check too, since Equals returns false when
                // the value does not match.
                var threadingModelValue = this.registryService.GetStringValue(inprocServer32KeyPath, "ThreadingModel");
                // The handler must be registered with the apartment threading model.
                if (!string.Equals(threadingModelValue, "Apartment", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Debug("--- false; Setting for ThreadingModel incorrect: " + threadingModelValue);
                    return false;
                }

                // displayName is used unchanged as the subkey name under
                // ShellIconOverlayIdentifiers.
                var overlayIdentifierKeyPath = baseKeySoftware + @"\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\" + displayName;
                // The identifier key's default value must be the handler's GUID.
                var overlayIdentifierValue = this.registryService.GetStringValue(overlayIdentifierKeyPath, string.Empty);
                if (!string.Equals(overlayIdentifierValue, guidString, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Debug("--- false; Identifier incorrect: " + overlayIdentifierValue);
                    return false;
                }

                var approvedPath = baseKeySoftware + @"\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
                // Under Approved only the value's presence counts; its contents are not compared.
                if (this.registryService.GetStringValue(approvedPath, guidString, null) == null)
                {
                    Logger.Debug("--- false; Approved missing");
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Debug("--- false; failed with exception: ", e);
                return false;
            }

            Logger.Debug("--- true");
            return true;
        }
    }
}
