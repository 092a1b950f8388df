namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using Contracts.FileSystem;
    using Contracts.Processes;
    using Contracts.Registry;

    using NLog;

    /// <summary>
    /// Deploys the Explorer shell extension once per machine for all products and users: the DLLs
    /// shipped in the program's ShellExtension folder are copied to a per-machine folder and
    /// registered with the system's regsvr32 (under %SystemRoot%), while Config.json counts the
    /// products and users that use them. An installed version counts only when the registration
    /// of all four overlay handlers checks out.
    /// </summary>
    public class ShellExtensionDeployment : IExtraComponent
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IRegistryService registryService;

        private readonly IProcessService processService;

        private readonly IFileSystemService fileSystemService;

        private readonly IInstallHelper installHelper;

        private readonly IOverlayIconHandlerRegistrationVerifier verifier;

        private readonly string destinationFolder;

        public ShellExtensionDeployment(IRegistryService registryService, IProcessService processService, IFileSystemService fileSystemService, IInstallHelper installHelper, IOverlayIconHandlerRegistrationVerifier verifier, string brand, string productVersion, string productName)
        {
            this.registryService = registryService;
            this.processService = processService;
            this.fileSystemService = fileSystemService;
            this.installHelper = installHelper;
            this.verifier = verifier;
            this.destinationFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                ShellExtensionConstants.DestinationFolderInCommon);

            Logger.Debug("brand: " + brand + ", product: " + productName + " " + productVersion);
        }

        public Version GetVerifiedExistingVersion()
        {
            // HKCR\CLSID holds the DLL that Explorer loads: the 64-bit one on a 64-bit OS, where
            // the 32-bit one is registered under Wow6432Node.
            var registeredPath = this.GetRegisteredDllPath(ShellExtensionConstants.BaseKeyClasses);
            var registeredPath32 = this.processService.Is64BitOperatingSystem() ? this.GetRegisteredDllPath(ShellExtensionConstants.BaseKeyClassesWow6432) : registeredPath;

            foreach (var handler in ShellExtensionConstants.IconOverlayHandlers)
            {
                if (!this.verifier.VerifyRegistrationForOverlayIconHandler(handler.Key, handler.Value, registeredPath, registeredPath32))
                {
                    return null;
                }
            }

            return this.fileSystemService.GetVersion(registeredPath);
        }

        /// <summary>
        /// A newer version, which another product may have installed, is acceptable too.
        /// </summary>
        public bool HasAcceptableVersionInstalled()
        {
            var installedVersion = this.GetVerifiedExistingVersion();
            return installedVersion != null && installedVersion >= this.GetShippedVersion();
        }

        public bool HasLatestVersionInstalled()
        {
            var installedVersion = this.GetVerifiedExistingVersion();
            return installedVersion != null && installedVersion == this.GetShippedVersion();
        }

        /// <summary>
        /// A normal start only records that this product and user use the extension.
        /// </summary>
        public void NormalProgramStartup()
        {
            this.installHelper.AddProductToConfigFile();
        }

        /// <summary>
        /// Deploys the shipped DLLs unless an acceptable version is installed, then records the
        /// product and user.
        /// </summary>
        public ExtraSetupRerunMode Install()
        {
            return this.RunElevatedAndExclusively(() =>
            {
                if (!this.HasAcceptableVersionInstalled())
                {
                    this.fileSystemService.CreateDirectory(this.destinationFolder);
                    foreach (var dll in this.GetDllNamesByRegistrationRoot())
                    {
                        this.Deploy(dll.Value, dll.Key);
                    }
                }

                this.installHelper.AddProductToConfigFile();
            });
        }

        /// <summary>
        /// Drops the product and user's record; the extension is unregistered and removed only
        /// when that was the last record.
        /// </summary>
        public ExtraSetupRerunMode Uninstall()
        {
            return this.RunElevatedAndExclusively(() =>
            {
                if (!this.installHelper.RemoveProductFromConfigFile())
                {
                    Logger.Debug("other products or users still use the shell extension");
                    return;
                }

                foreach (var registrationRoot in this.GetDllNamesByRegistrationRoot().Keys)
                {
                    var registeredPath = this.GetRegisteredDllPath(registrationRoot);
                    if (registeredPath != null)
                    {
                        this.RunRegsvr32("/u /s", registeredPath);
                        this.fileSystemService.DeleteFileOnRebootIfNecessary(registeredPath);
                    }
                }

                try
                {
                    // Fails while a DLL that Explorer still holds waits for the reboot.
                    this.fileSystemService.DeleteDirectory(this.destinationFolder, false);
                }
                catch (Exception e)
                {
                    Logger.Debug("couldn't delete the shell extension folder, exception: ", e);
                }

                this.installHelper.DeleteConfigFile();
            });
        }

        public ExtraSetupRerunMode IsElevationRequired()
        {
            return this.processService.IsProcessElevated() ? ExtraSetupRerunMode.None : ExtraSetupRerunMode.ElevationRequired;
        }

        private ExtraSetupRerunMode RunElevatedAndExclusively(Action change)
        {
            if (this.IsElevationRequired() == ExtraSetupRerunMode.ElevationRequired)
            {
                Logger.Debug("--- elevation required");
                return ExtraSetupRerunMode.ElevationRequired;
            }

            using (var mutex = new Mutex(false, ShellExtensionConstants.ShellInstallationMutexName))
            {
                mutex.WaitOne();
                try
                {
                    change();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            return ExtraSetupRerunMode.None;
        }

        /// <summary>
        /// Explorer keeps the installed DLL loaded, so each copy gets a new name with version and
        /// time, and the replaced copy is deleted now or at the next reboot.
        /// </summary>
        private void Deploy(string dllName, string registrationRoot)
        {
            var sourcePath = this.GetShippedDllPath(dllName);
            var destinationPath = Path.Combine(
                this.destinationFolder,
                this.fileSystemService.AddVersionNrAndTimestampToFileName(dllName, this.fileSystemService.GetVersion(sourcePath), DateTime.Now));
            var replacedPath = this.GetRegisteredDllPath(registrationRoot);

            this.fileSystemService.CopyFile(sourcePath, destinationPath);
            this.RunRegsvr32("/s", destinationPath);

            if (replacedPath != null)
            {
                this.fileSystemService.DeleteFileOnRebootIfNecessary(replacedPath);
            }
        }

        /// <summary>
        /// regsvr32 runs the DLL's own (un)registration. The 64-bit regsvr32 serves 32-bit DLLs
        /// too; a 32-bit process reaches it through Sysnative.
        /// </summary>
        private void RunRegsvr32(string options, string dllPath)
        {
            var systemFolder = this.processService.Is64BitOperatingSystem() && !this.processService.Is64BitProcess() ? "Sysnative" : "System32";
            var regsvr32Path = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot") ?? string.Empty, systemFolder, ShellExtensionConstants.Regsvr32BinaryName);
            var arguments = options + " \"" + dllPath + "\"";

            int exitCode;
            if (!this.processService.StartProcess(regsvr32Path, arguments, out exitCode, true, false, ProcessWindowStyle.Hidden) || exitCode != 0)
            {
                Logger.Debug("regsvr32 failed: " + regsvr32Path + " " + arguments + ", exit code: " + exitCode);
            }
        }

        /// <summary>
        /// On a 64-bit OS the 64-bit DLL is registered in the 64-bit classes root and the 32-bit
        /// DLL under Wow6432Node; a 32-bit OS has only the 32-bit DLL.
        /// </summary>
        private IDictionary<string, string> GetDllNamesByRegistrationRoot()
        {
            if (!this.processService.Is64BitOperatingSystem())
            {
                return new Dictionary<string, string> { { ShellExtensionConstants.BaseKeyClasses, ShellExtensionConstants.ShellExtensionDllName32 } };
            }

            return new Dictionary<string, string>
            {
                { ShellExtensionConstants.BaseKeyClasses, ShellExtensionConstants.ShellExtensionDllName64 },
                { ShellExtensionConstants.BaseKeyClassesWow6432, ShellExtensionConstants.ShellExtensionDllName32 }
            };
        }

        private string GetRegisteredDllPath(string registrationRoot)
        {
            var inprocServer32KeyPath = this.registryService.CombineKeyName(registrationRoot, ShellExtensionConstants.GuidIconOverlayHandlerInsync + @"\InprocServer32");
            return this.registryService.GetStringValue(inprocServer32KeyPath, string.Empty, null);
        }

        private Version GetShippedVersion()
        {
            return this.fileSystemService.GetVersion(this.GetShippedDllPath(this.GetDllNamesByRegistrationRoot()[ShellExtensionConstants.BaseKeyClasses]));
        }

        private string GetShippedDllPath(string dllName)
        {
            return Path.Combine(this.processService.GetRunningDirPath(), ShellExtensionConstants.ShellExtensionSubdir, dllName);
        }
    }
}
