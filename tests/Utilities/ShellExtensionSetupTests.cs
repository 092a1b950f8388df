/*
 * Runs the shell extension setup end to end, both through the separately launched setup program
 * and through ExtraSetupRunner objects built per product. It checks what each run leaves on the
 * machine: the extension's verified version, the InprocServer32 registry value and the shared
 * config file that lists installed products. The constructor points SystemRoot at the stub
 * regsvr32 before each test. Dispose uninstalls both test products and deletes product A's log, so
 * every test starts with nothing installed.
 */
using System;
using System.Diagnostics;
using System.IO;
using ExtraComponentsSetup;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Json;
using JalneTia.PcSync.Logic.Utilities.Processes;
using JalneTia.PcSync.Logic.Utilities.Registry;
using JalneTia.PcSync.Logic.Utilities.Setup;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>
    /// The shell extension setup against this machine's registry and per-machine folders, with
    /// regsvr32 and the extension DLLs from stubs/ShellExtensionHost. These tests share that state,
    /// so they stay in this one class, which xunit runs one test at a time.
    /// </summary>
    public class ShellExtensionSetupTests : IDisposable
    {
        private const string Brand = "TestBrand";
        private const string ProductA = "TestProductA";
        private const string ProductB = "TestProductB";

        /// <summary>
        /// Shared config file under the common application-data folder; it records the installed
        /// products and is deleted once the last one is uninstalled.
        /// </summary>
        private static readonly string ConfigFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fabrikam Sync", "Config.json");

        public ShellExtensionSetupTests()
        {
            // The setup finds regsvr32 under %SystemRoot%\System32, as on Windows.
            var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..");
            Environment.SetEnvironmentVariable("SystemRoot", Path.GetFullPath(Path.Combine(root, "stubs", "ShellExtensionHost", "Regsvr32", "bin")));
        }

        /// <summary>
        /// Runs after every test, even a failed one, so that no installation, registry value or
        /// config file carries over into the next test.
        /// </summary>
        public void Dispose()
        {
            CreateRunner(ProductA).Run(ExtraSetupMode.Uninstall);
            CreateRunner(ProductB).Run(ExtraSetupMode.Uninstall);
            File.Delete(Path.Combine(Path.GetTempPath(), ProductA + "_" + Brand + ".log"));
        }

        [Fact]
        public void SetupProgramInstallsAndUninstallsTheShellExtension()
        {
            // Argument checks: no arguments, the capitalised mode value "Install" and a missing
            // product name each end with exit code -1.
            Assert.Equal(-1, Program.Main(new string[0]));
            Assert.Equal(-1, Program.Main(new[] { "/mode=Install", "/brand=" + Brand, "/product_version=1.0", "/product_name=" + ProductA }));
            Assert.Equal(-1, Program.Main(new[] { "/mode=install", "/brand=" + Brand, "/product_version=1.0" }));

            // Install and uninstall go through the launched executable, and exit code 0 means the
            // mode succeeded.
            Assert.Equal(0, RunSetupProgram("install"));
            Assert.Equal(new Version(1, 0, 0, 0), new ExtraComponentFactory(Brand, "1.0", ProductA).CreateShellExtensionComponent().GetVerifiedExistingVersion());
            Assert.Contains("\"ProductName\":\"" + ProductA + "\"", File.ReadAllText(ConfigFilePath));

            Assert.Equal(0, RunSetupProgram("uninstall"));
            Assert.Null(new ExtraComponentFactory(Brand, "1.0", ProductA).CreateShellExtensionComponent().GetVerifiedExistingVersion());
            // Reading the value with an empty name reads the default value of the extension's
            // InprocServer32 key, which uninstall removes.
            Assert.Null(new RegistryService().GetStringValue(
                ShellExtensionConstants.RegPathInprocServer32, string.Empty));
            Assert.False(File.Exists(ConfigFilePath));
        }

        [Fact]
        public void ExtensionStaysUntilTheLastProductIsUninstalled()
        {
            var runnerA = CreateRunner(ProductA);
            var runnerB = CreateRunner(ProductB);
            Assert.True(runnerA.IsInstallationRequired());

            // Product list trace: installing A gives [A], Program mode for B gives [A, B], and
            // installing A again leaves one A after B, hence the expected order B, A.
            runnerA.Run(ExtraSetupMode.Install);
            runnerB.Run(ExtraSetupMode.Program);
            runnerA.Run(ExtraSetupMode.Install);
            Assert.False(runnerB.IsInstallationRequired());
            var config = new JsonService().ParseJsonFile<ConfigData>(ConfigFilePath);
            Assert.Equal(new[] { ProductB, ProductA }, config.InstalledProducts.ConvertAll(product => product.ProductName));

            // The extension is shared, so removing A keeps it for B; only B's uninstall, as the
            // last product, removes it and the config file.
            runnerA.Run(ExtraSetupMode.Uninstall);
            Assert.False(runnerB.IsInstallationRequired());

            runnerB.Run(ExtraSetupMode.Uninstall);
            Assert.True(runnerB.IsInstallationRequired());
            Assert.False(File.Exists(ConfigFilePath));
        }

        /// <summary>
        /// Starts the setup program as ExtraSetupRunner.RunElevated does on Windows.
        /// </summary>
        private static int RunSetupProgram(string mode)
        {
            var commandLine = new CommandLine();
            commandLine.AddParam("mode", mode);
            commandLine.AddParam("brand", Brand);
            commandLine.AddParam("product_version", "1.0");
            commandLine.AddParam("product_name", ProductA);

            int exitCode;
            var processService = new ProcessService();
            // StartProcess must report a started program; only then is the exit code it hands out
            // meaningful for the caller's check.
            Assert.True(processService.StartProcess(processService.GetRunningDirPath() + "ExtraComponentsSetup.exe", commandLine.BuildArguments(), out exitCode, true, false, ProcessWindowStyle.Hidden));
            return exitCode;
        }

        /// <summary>
        /// Built as the program builds it for its installation manager.
        /// </summary>
        private static ExtraSetupRunner CreateRunner(string productName)
        {
            var processService = new ProcessService();
            var extraSetup = new ExtraSetup(new ExtraComponentFactory(Brand, "1.0", productName), processService);
            return new ExtraSetupRunner(processService, new FileSystemService(), extraSetup, "ExtraComponentsSetup.exe", Brand, "1.0", productName);
        }
    }
}
