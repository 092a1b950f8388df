namespace SmartDriveSync.Models
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using NLog;
    using SmartDriveSync.Interfaces;

    /// <summary>
    /// Realization of the single instance infrastructure.
    /// </summary>
    public class SingleInstance : ISingleInstance
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The field is static, so there is one mutex per process however many SingleInstance
        /// objects exist. Keeping it in a field holds the handle open until Cleanup.
        /// </summary>
        private static Mutex singleInstanceMutex;

        /// <summary>
        /// Initializes the first instance.
        /// </summary>
        /// <param name="productName">
        /// The product name.
        /// </param>
        /// <returns>
        /// true if we are the first instance, otherwise false.
        /// </returns>
        public bool InitializeAsFirstInstance(string productName)
        {
            if (singleInstanceMutex != null)
            {
                Logger.Error("InitializeAsFirstInstance called twice");
                // A second call returns false, even in the process that holds the mutex.
                return false;
            }

            bool isOneInstance;
            string mutexName = MakeMutexName(productName);
            // initiallyOwned takes effect only when the mutex is newly created. isOneInstance is
            // false when a process of the same user already created it.
            singleInstanceMutex = new Mutex(true, mutexName, out isOneInstance);

            return isOneInstance;
        }

        /// <summary>
        /// Cleanup at the end of the application.
        /// </summary>
        public void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                // Closing the handle lets the next instance start. The system also releases the
                // mutex when the process exits.
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        /// <summary>
        /// Normally we stop any further start of the program when one process with <paramref name="foundInstalledProductExeName"/> is running.
        /// Some installers has to stop running process, so this method waits until all other instances with name <paramref name="foundInstalledProductExeName"/> are terminated.
        /// </summary>
        /// <param name="foundInstalledProductExeName">
        /// The name of the executable of the product.
        /// </param>
        public void WaitForOtherInstanceToTerminate(string foundInstalledProductExeName)
        {
            Logger.Debug("WaitForOtherInstanceToTerminate: foundInstalledProductExeName = " + foundInstalledProductExeName);

            if (string.IsNullOrEmpty(foundInstalledProductExeName))
            {
                Logger.Debug("WaitForOtherInstanceToTerminate: return");
                return;
            }

            bool found;

            do
            {
                found = false;
                // GetProcessesByName expects the name without ".exe". The loop polls until no
                // other process of that name remains, with no time limit, and skips the current
                // process by Id.
                Process[] processesByName = Process.GetProcessesByName(foundInstalledProductExeName);
                Process currentProcess = Process.GetCurrentProcess();

                foreach (Process process in processesByName.Where(process => process.Id != currentProcess.Id))
                {
                    found = true;

                    if (Application.Current.Dispatcher.HasShutdownStarted || Application.Current.Dispatcher.HasShutdownFinished)
                    {
                        return;
                    }

                    // The empty Background-priority call lets queued higher-priority dispatcher
                    // work run before each sleep. The loop sleeps 500 ms for each other process
                    // found, e.g. 1 s per round with two.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
                    Thread.Sleep(500);
                }
            }
            while (found);
        }

        private static string MakeMutexName(string uniqueName)
        {
            // The user name is appended, so each user gets an instance of their own; product
            // "Drive" and user "user1" give "Driveuser1".
            return uniqueName + Environment.UserName;
        }
    }
}
