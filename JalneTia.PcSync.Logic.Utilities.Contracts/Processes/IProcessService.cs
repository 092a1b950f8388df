/*
 * Queries the operating system and the current process for the Windows version, bitness,
 * elevation, running directory and user name. It also starts processes or opens a URL in the
 * browser.
 */
using System.Diagnostics;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.Processes
{
    public interface IProcessService
    {
        bool IsWinVistaOrHigher();

        bool Is64BitOperatingSystem();

        bool Is64BitProcess();

        bool IsProcessElevated();

        void OpenUrlInDefaultBrowserAndIgnoreException(string url);

        void StartProcess(string fileName);

        void StartProcess(string fileName, string arguments);

        void StartProcess(ProcessStartInfo startInfo);

        /// <summary>
        /// This is the only overload that reports back, through its bool result and the exitCode
        /// out parameter. It can also wait for exit, run elevated and set the window style.
        /// </summary>
        bool StartProcess(string fileName,
            string arguments,
            out int exitCode,
            bool waitForExit = false,
            bool elevated = false,
            ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal);

        string GetRunningDirPath();

        string GetCurrentUserName();
    }
}
