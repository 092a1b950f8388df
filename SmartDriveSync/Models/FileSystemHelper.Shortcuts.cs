using System;
using System.IO;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace SmartDriveSync.Models
{
    /// <summary>
    /// The shortcut half of the helper: finds a folder's shortcuts by the path they point to.
    /// </summary>
    public partial class FileSystemHelper
    {
        public bool RenameShortcut(string targetPath, string shortcutDirectoryPath, string newName)
        {
            string newShortcutPath = shortcutDirectoryPath + "\\" + newName + ".lnk";

            DirectoryInfo linkDirectory = new DirectoryInfo(shortcutDirectoryPath);
            foreach (FileInfo file in linkDirectory.GetFiles("*.lnk"))
            {
                if (!GetShortcutTargetPath(shortcutDirectoryPath, Path.GetFileNameWithoutExtension(file.Name)).Equals(targetPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A shortcut that already has the new name is left as it is.
                if (!file.Name.Equals(newName + ".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Debug("renaming: " + file.FullName + " to " + newShortcutPath);
                    File.Move(file.FullName, newShortcutPath);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The path the shortcut points to; empty when it points nowhere.
        /// </summary>
        private string GetShortcutTargetPath(string shortcutDirectoryPath, string shortcutName)
        {
            WshShell shell = new WshShellClass();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutDirectoryPath + "\\" + shortcutName + ".lnk");
            return shortcut.TargetPath ?? string.Empty;
        }
    }
}
