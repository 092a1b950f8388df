/*
 * Parses command-line parameters, configures logging from them, then runs an extra setup step in
 * install or uninstall mode. Main builds a Program and calls Run, which fills the fields from the
 * arguments before anything else reads them. Logging setup uses the parsed product name, brand and
 * logging mode. The brand, version and name then go to the component factory handed to ExtraSetup.
 * Any exception, including a missing or invalid parameter, ends the process with exit code -1, and
 * success returns 0.
 */
using System;
using NLog;
using JalneTia.PcSync.Logic.Utilities.Setup;
using JalneTia.PcSync.Logic.Utilities.Logging;
using JalneTia.PcSync.Logic.Utilities.Processes;

namespace ExtraComponentsSetup
{
    public class Program
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raw mode text; only "install" and "uninstall" are accepted, and each maps to a matching
        /// setup mode and logging mode.
        /// </summary>
        private string mode;
        private string brand;
        private string productVersion;
        private string productName;
        private ExtraSetupMode extraSetupMode;
        private LoggingMode loggingMode;

        /// <summary>
        /// The caught exception is not inspected, so callers see only the exit code.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                Program program = new Program();
                program.Run(args);
                return 0;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }

        private void Run(string[] args)
        {
            // Must run first, because LoggingConfigurator and ConfigureExtraSetup read the fields
            // it sets; a parameter error thrown here happens before logging is configured.
            InitFromCommandline(args);
            LoggingConfigurator.Configure(productName, brand, loggingMode);

            Logger.Debug(string.Empty);
            Logger.Debug(@"======================================================================");
            Logger.Debug(@"====================   Extra Setup started   =========================");
            Logger.Debug(@"======================================================================");

            ConfigureExtraSetup().Run(extraSetupMode);

            Logger.Debug(@"======================================================================");
            Logger.Debug(@"====================   Extra Setup ended   ===========================");
            Logger.Debug(@"======================================================================");
            Logger.Debug(string.Empty);
        }

        private void InitFromCommandline(string[] args)
        {
            CommandLine cmdLine = new CommandLine();
            cmdLine.ParseArguments(args);
            mode = cmdLine.GetParam("mode");
            brand = cmdLine.GetParam("brand");
            productVersion = cmdLine.GetParam("product_version");
            productName = cmdLine.GetParam("product_name");

            // Mode is validated before the other parameters, so arguments missing both mode and
            // brand report only "missing param: mode".
            if (String.IsNullOrEmpty(mode))
            {
                throw new ArgumentException("missing param: mode");
            }
            // The match is case-sensitive, so "Install" reaches the default branch and throws.
            switch (mode)
            {
                case "install":
                    extraSetupMode = ExtraSetupMode.Install;
                    loggingMode = LoggingMode.Install;
                    break;
                case "uninstall":
                    extraSetupMode = ExtraSetupMode.Uninstall;
                    loggingMode = LoggingMode.Uninstall;
                    break;
                default:
                    throw new ArgumentException("invalid param; mode: " + mode);

            }

            if (String.IsNullOrEmpty(brand))
            {
                throw new ArgumentException("missing param: brand");
            }

            if (String.IsNullOrEmpty(productVersion))
            {
                throw new ArgumentException("missing param: product_version");
            }

            if (String.IsNullOrEmpty(productName))
            {
                throw new ArgumentException("missing param: product_name");
            }
        }

        /// <summary>
        /// Builds a new instance from the parsed fields, so it is only meaningful after
        /// InitFromCommandline has succeeded.
        /// </summary>
        private IExtraSetup ConfigureExtraSetup()
        {
            return new ExtraSetup(new ExtraComponentFactory(brand, productVersion, productName), new ProcessService());
        }
    }
}
