/*
 * Setup front end that forwards each operation to one shell-extension component obtained from the
 * factory at construction. Run chooses program start, install or uninstall by mode. The query
 * methods report whether the component needs installing, judged by its installed version, and
 * whether the current process lacks elevation.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;

    using Contracts.Processes;

    using NLog;

    public class ExtraSetup : IExtraSetup
    {
        private readonly IExtraComponent shellExtensionDeployment;

        private readonly IProcessService processService;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExtraSetup(IExtraComponentFactory extraComponentFactory, IProcessService processService)
        {
            Logger.Debug("+++");

            if (processService == null)
            {
                throw new ArgumentNullException("processService");
            }

            if (extraComponentFactory == null)
            {
                throw new ArgumentNullException("extraComponentFactory");
            }

            this.processService = processService;
            // The component is created once here and reused by every later call.
            this.shellExtensionDeployment = extraComponentFactory.CreateShellExtensionComponent();

            Logger.Debug("---");
        }

        public void Run(ExtraSetupMode mode)
        {
            this.RunInternal(mode);
        }

        /// <summary>
        /// Installation is needed whenever the component reports no acceptable installed version.
        /// </summary>
        public bool IsInstallationRequiredForShellExt()
        {
            return !this.shellExtensionDeployment.HasAcceptableVersionInstalled();
        }

        /// <summary>
        /// The shell extension is the only component checked, so this gives the same answer as
        /// IsInstallationRequiredForShellExt.
        /// </summary>
        public bool IsInstallationRequired()
        {
            return this.IsInstallationRequiredForShellExt();
        }

        /// <summary>
        /// Both elevation queries give the same answer: true whenever the process is not elevated.
        /// </summary>
        public bool IsElevationRequired()
        {
            return !this.processService.IsProcessElevated();
        }

        public bool IsElevationRequiredForShellExt()
        {
            return !this.processService.IsProcessElevated();
        }

        private void RunInternal(ExtraSetupMode mode)
        {
            Logger.Debug("+++");
    
            // A mode outside these three cases does nothing apart from the debug log lines.
            switch (mode)
            {
                case ExtraSetupMode.Program:
                    this.NormalProgramStart();
                    break;
                case ExtraSetupMode.Install:
                    this.Install();
                    break;
                case ExtraSetupMode.Uninstall:
                    this.Uninstall();
                    break;
            }
            
            Logger.Debug("---");
        }

        private void NormalProgramStart()
        {
            Logger.Debug("+++");

            this.shellExtensionDeployment.NormalProgramStartup();

            Logger.Debug("---");
        }

        private void Install()
        {
            Logger.Debug("+++");

            this.shellExtensionDeployment.Install();
          
            Logger.Debug("--- ");
        }

        private void Uninstall()
        {
            Logger.Debug("+++");

            this.shellExtensionDeployment.Uninstall();

            Logger.Debug("--- result ");
        }
    }
}
