/*
 * Runs extra setup in one of two ways: in process through IExtraSetup, or by launching a separate
 * setup executable with the mode and product details on its command line. The in-process methods
 * forward straight to IExtraSetup. RunElevated builds the argument string with CommandLine, looks
 * for the executable in the running directory and starts it hidden. Every failure in RunElevated
 * is logged at debug level and not reported to the caller.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;
    using System.Diagnostics;

    using Contracts.Processes;
    using Contracts.FileSystem;

    using NLog;

    public class ExtraSetupRunner : IExtraSetupRunner
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IProcessService processService;

        private readonly IFileSystemService fileSystemService;

        private readonly IExtraSetup extraSetup;

        private readonly string extraSetupExeName;

        private readonly string brand;

        private readonly string productVersion;

        private readonly string productName;

        public ExtraSetupRunner(IProcessService processService, IFileSystemService fileSystemService, IExtraSetup extraSetup, string extraSetupExeName, string brand, string productVersion, string productName)
        {
            Logger.Debug("+++");

            this.processService = processService;
            this.fileSystemService = fileSystemService;
            this.extraSetup = extraSetup;
            this.extraSetupExeName = extraSetupExeName;
            this.brand = brand;
            this.productVersion = productVersion;
            this.productName = productName;

            Logger.Debug("extra setup exe name: " + extraSetupExeName);
            Logger.Debug("brand: " + brand);
            Logger.Debug("product version: " + productVersion);
            Logger.Debug("product name: " + productName);

            Logger.Debug("---");
        }

        public void Run(ExtraSetupMode mode)
        {
            Logger.Debug("+++");

            this.extraSetup.Run(mode);
            
            Logger.Debug("--- rerun finished");
        }

        public bool DoesNotRequireElevation()
        {
            return !this.extraSetup.IsElevationRequired();
        }

        public bool IsElevationRequiredForShellExt(ExtraSetupMode mode)
        {
            return this.extraSetup.IsElevationRequiredForShellExt();
        }

        public bool IsInstallationRequiredForShellExt()
        {
            return this.extraSetup.IsInstallationRequiredForShellExt();
        }

        public bool IsInstallationRequired()
        {
            Logger.Debug("+++");

            var installationRequired = this.extraSetup.IsInstallationRequired();
            Logger.Debug("--- result: " + installationRequired);

            return installationRequired;
        }

        public void RunElevated(ExtraSetupMode mode)
        {
            Logger.Debug("+++");

            // Before Vista no separate process is started at all, so nothing is done by this path
            // on such systems.
            if (!this.processService.IsWinVistaOrHigher())
            {
                Logger.Debug("--- OS before WinVista --> we do _NOT_ elevate");
                return;
            }

            try
            {
                // The keys sort as brand, mode, product_name, product_version, so for mode Install
                // the result reads "/brand=B" "/mode=install" "/product_name=N"
                // "/product_version=V", each token quoted, in the form CommandLine.ParseArguments
                // reads.
                var cmdLine = new CommandLine();
                cmdLine.AddParam("mode", mode.ToString().ToLowerInvariant());
                cmdLine.AddParam("brand", this.brand);
                cmdLine.AddParam("product_version", this.productVersion);
                cmdLine.AddParam("product_name", this.productName);

                var arguments = cmdLine.BuildArguments();
                Logger.Debug("arguments: " + arguments);

                // The directory path and file name are joined directly, so the running directory
                // path must already end with a separator.
                var fileToStart = this.processService.GetRunningDirPath() + this.extraSetupExeName;

                if (!this.fileSystemService.FileExists(fileToStart))
                {
                    Logger.Debug("--- failed; extra setup exe does not exist");
                    return;
                }

                int resultExitCode;
                var result = this.processService.StartProcess(fileToStart, arguments, out resultExitCode, true, true, ProcessWindowStyle.Hidden);

                // Success needs both a true start result and exit code zero; anything else ends
                // the run as failed.
                if (!result || resultExitCode != 0)
                {
                    Logger.Debug("--- failed; result or exit code not ok");
                    return;
                }
            }
            catch (Exception e)
            {
                // Exceptions from building arguments, checking the file or starting the process
                // stop here and do not reach the caller.
                Logger.Debug("--- failed with exception: ", e);
                return;
            }

            Logger.Debug("--- ok");
        }
    }
}
