/*
 * Gives access to the user's standard folders, creates and removes .lnk shortcuts, and moves
 * directories. The profile and Links folders come from a native known-folder lookup, and the
 * others from Environment.GetFolderPath. Shortcuts are written through the Windows Script Host COM
 * object. DeleteShortcuts resolves every shortcut in a folder via GetShortcutTargetPath and
 * removes those pointing at a given target. Shortcut saving and directory moves log their failures
 * rather than throw.
 */
using System;
using System.IO;
using IWshRuntimeLibrary;
using NLog;
using SmartDriveSync.Interfaces;
using JalneTia.PcSync.Logic.Utilities.NativeMethods;
using File = System.IO.File;

namespace SmartDriveSync.Models
{
    public partial class FileSystemHelper : IFileSystemHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public string GetUserDirectoryPath()
        {
            return NativeMethods.GetKnownDirectoryPath(KnownFolderGuids.DirIdProfile);
        }

        public string GetUserLinksDirectoryPath()
        {
            return NativeMethods.GetKnownDirectoryPath(KnownFolderGuids.DirIdLinks);
        }

        public string GetUserDesktopDirectoryPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        public string GetUserDocumentsDirectoryPath()
        {
            // SpecialFolder.Personal is the user's Documents folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string GetUserLocalApplicationDataDirectoryPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        /// <summary>
        /// Programs is the Programs folder of the user's Start menu.
        /// </summary>
        public string GetUserStartmenuProgramsDirectoryPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
        }

        public void CreateShortcut(string targetPath, string shortcutDirectoryPath, string shortcutName, string description)
        {
            // An empty icon location means no icon is set on the shortcut.
            this.CreateShortcut(targetPath, shortcutDirectoryPath, shortcutName, description, string.Empty);
        }

        public void CreateShortcut(string targetPath, string shortcutDirectoryPath, string shortcutName, string description, string iconLocation)
        {
            Logger.Debug("CreateShortcut +++");

            WshShell shell = new WshShellClass();
            // Example: directory C:\Links and name Sync give C:\Links\Sync.lnk. Nothing is written
            // to disk until Save.
            string shortcutPath = shortcutDirectoryPath + "\\" + shortcutName + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);

            // The icon is left unset when no location is given.
            if (!string.IsNullOrEmpty(iconLocation))
            {
                shortcut.IconLocation = iconLocation;
            }

            shortcut.TargetPath = targetPath;
            shortcut.Description = description;

            try
            {
                // Only UnauthorizedAccessException is caught and logged; any other error from Save
                // reaches the caller.
                shortcut.Save();
            }
            catch (UnauthorizedAccessException)
            {
                Logger.Error("Shortcut " + targetPath + " can not be created ! Unauthorized Access!");
            }

            Logger.Debug("CreateShortcut ---");
        }

        public void DeleteShortcuts(string targetPath, string shortcutDirectoryPath)
        {
            // A missing target or folder makes this a no-op.
            if (string.IsNullOrEmpty(targetPath) || string.IsNullOrEmpty(shortcutDirectoryPath))
            {
                return;
            }

            DirectoryInfo linkDirectory = new DirectoryInfo(shortcutDirectoryPath);
            // Only the folder's top level is searched.
            var files = linkDirectory.GetFiles("*.lnk");
            foreach (FileInfo file in files)
            {
                // Shortcuts are matched by their target, ignoring case, not by their file name.
                // Every link in the folder that points at targetPath is deleted, whatever it is
                // called.
                if (GetShortcutTargetPath(shortcutDirectoryPath, Path.GetFileNameWithoutExtension(file.Name)).Equals(targetPath, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Debug("deleting: " + file.FullName);
                    File.Delete(file.FullName);
                }
            }
        }

        /// <summary>
        /// Returns true when the move succeeded. Any exception, such as an existing destination or
        /// a missing source, is logged and yields false.
        /// </summary>
        public bool MoveDirectory(string sourceDirName, string destDirName)
        {
            var success = false;

            try
            {
                Logger.Debug("MoveDirectory +++ sourceDirName = " + sourceDirName + " | destDirName = " + destDirName);
                Directory.Move(sourceDirName, destDirName);
                Logger.Debug("MoveDirectory ---");
                success = true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            return success;
        }
    }
}
