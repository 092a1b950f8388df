/*
 * Brings the configured sync folder up in Windows Explorer. OpenSyncFolder first looks through the
 * open shell windows via the SHDocVw COM API. If one shows exactly that folder, it refreshes that
 * window, restores it and brings it to the front. Otherwise it starts a shortcut named after the
 * folder in the user's Links folder if one exists, and failing that it launches explorer.exe on
 * the directory when it exists. Errors are logged, not thrown, so on failure nothing opens and the
 * caller is not told.
 */
using System;
using System.IO;
using NLog;
using SharedCode.Interfaces;
using SHDocVw;
using SmartDriveSync.Interfaces;
using System.Security.Permissions;
using JalneTia.PcSync.Logic.Utilities.NativeMethods;

namespace SmartDriveSync.Models
{
    public class ExplorerTool : IExplorerTool
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IProgramConfiguration programConfiguration;

        public ExplorerTool(IProgramConfiguration programConfiguration)
        {
            this.programConfiguration = programConfiguration;
        }

        [SecurityPermission(SecurityAction.Demand, Unrestricted = true)]
        public void OpenSyncFolder()
        {
            Logger.Debug("Open sync folder");

            var directoryPath = this.programConfiguration.SyncFolderPath;

            try
            {
                // Only a window showing the folder itself counts. A window open on one of its
                // subfolders is left alone, and a new view is opened below.
                if (SelectShellFolder(directoryPath))
                {
                    Logger.Debug("Folder already open");
                    return;
                }

                var fileSystemHelper = new FileSystemHelper();
                var userLinksPath = fileSystemHelper.GetUserLinksDirectoryPath();

                if (!string.IsNullOrEmpty(userLinksPath))
                {
                    // The shortcut name is the last segment of the sync path, so a sync folder at
                    // C:\Data\Sync is looked for as Sync.lnk in the Links folder.
                    var shortcutPath = userLinksPath + "\\" + Path.GetFileName(this.programConfiguration.SyncFolderPath) + ".lnk";
                    if (File.Exists(shortcutPath))
                    {
                        Logger.Debug("Open via shortcut");
                        System.Diagnostics.Process.Start(shortcutPath);
                        return;
                    }
                }

                // If the directory does not exist either, the method returns without opening
                // anything or logging.
                if (Directory.Exists(directoryPath))
                {
                    Logger.Debug("Open via process");
                    // The path is quoted so that spaces in it do not split it into several
                    // arguments.
                    System.Diagnostics.Process.Start("explorer.exe", "\"" + directoryPath + "\"");
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex.Message);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the COM shell windows object cannot be created, so
        /// callers must check the result.
        /// </summary>
        private static ShellWindows EnumerateShellWindows()
        {
            try
            {
                return new ShellWindowsClass();
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex.Message);
                return null;
            }
        }

        private static bool IsFolderOrChildFolder(InternetExplorer ie, string folderPath, out bool isChild)
        {
            isChild = false;
            string locationPath = Uri.UnescapeDataString(ie.LocationURL);
            Logger.Debug("Path:" + locationPath);
            string folderUrl = "file:///" + folderPath.Replace("\\", "/");

            if (String.Compare(locationPath, folderUrl, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (locationPath.StartsWith(folderUrl + "/", StringComparison.OrdinalIgnoreCase))
            {
                isChild = true;
                return true;
            }
            return false;
        }

        private static bool SelectShellFolder(string folderPath)
        {
            try
            {
                var shellWindows = EnumerateShellWindows();
                if (shellWindows != null)
                {
                    // The collection yields Explorer windows as InternetExplorer objects, and the
                    // first exact match wins.
                    foreach (InternetExplorer window in shellWindows)
                    {
                        bool isChild;
                        if (IsFolderOrChildFolder(window, folderPath, out isChild) && !isChild)
                        {
                            // Refresh reloads the listing so the reused window shows the folder's
                            // current contents.
                            window.Refresh();
                            // The HWND property is converted to a handle for the native window
                            // calls.
                            NativeMethods.RestoreWindow((IntPtr) window.HWND);
                            NativeMethods.SetForegroundWindow((IntPtr) window.HWND);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Fatal(e.Message);
            }

            return false;
        }
    }
}
