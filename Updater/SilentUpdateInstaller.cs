using System;
using System.Diagnostics;
using NLog;
using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;



namespace Updater
{
    /// <summary>
    /// Provides operations to install updates
    /// </summary>
    public class SilentUpdateInstaller : ISilentUpdateInstaller
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// provides the update folder operations
        /// </summary>
        private readonly IUpdateFolderOperations updateFolderOperations;

        /// <summary>
        /// The process service, instance of ProcessService in Generic Services
        /// </summary>
        private readonly IProcessService processService;



        /// <summary>
        /// Initializes a new instance of the <see cref="SilentUpdateInstaller"/> class.
        /// </summary>
        /// <param name="updateFolderOperations">Provides the update folder operations</param>
        /// <param name="processService">The process service.</param>
        /// <exception cref="System.ArgumentNullException">
        /// updateFolderOperations
        /// or
        /// processService
        /// </exception>
        public SilentUpdateInstaller(IUpdateFolderOperations updateFolderOperations, IProcessService processService)
        {
            if (updateFolderOperations == null)
            {
                throw new ArgumentNullException("updateFolderOperations");
            }
            if (processService == null)
            {
                throw new ArgumentNullException("processService");
            }

            this.updateFolderOperations = updateFolderOperations;
            this.processService = processService;
        }


        /// <summary>
        /// Checks whether an update is available and starts the update process if possible.
        /// </summary>
        /// <returns>Returns true if an update process was started and the current process should terminate;
        /// otherwise false</returns>
        public bool StartUpdateProcessIfRequired()
        {
            // This also returns null when the folder cannot be listed, so that case deletes the
            // folder too.
            string updateExePath = updateFolderOperations.GetUpdateExePathIfAvailable();
            if (updateExePath == null)
            {
                // No package newer than the local product exists, so stale or already installed
                // packages are removed.
                updateFolderOperations.DeleteFolder();
                return false;
            }

            int exitCode;
            // The result reflects only whether the process started; exitCode is not read. The
            // caller is expected to terminate on true.
            bool success = processService.StartProcess(updateExePath, "/update=1", out exitCode, false, false, ProcessWindowStyle.Normal);
            if (success)
            {
                Logger.Debug("update process started");
            }

            return success;
        }
    }
}
