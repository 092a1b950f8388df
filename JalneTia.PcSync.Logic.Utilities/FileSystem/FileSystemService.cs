/*
 * Wraps System.IO file and directory calls behind IFileSystemService, mostly passing arguments
 * straight through. On top of that it copies directory trees, grants the world SID rights on a
 * folder, deletes a file or queues it for deletion at reboot, stamps file names with a version and
 * time, and reads a file's version. The only shared state is the static logger. Deletion, name
 * stamping and version reading catch their errors and log them, while the other methods let
 * exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Utilities.NativeMethods;
using Logger = NLog.Logger;
using LogManager = NLog.LogManager;

namespace JalneTia.PcSync.Logic.Utilities.FileSystem
{
    public class FileSystemService : IFileSystemService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public bool FileExists(string fileName)
        {
            // FileInfo.Exists is false for a directory path, so passing a folder name also returns
            // false and logs the debug message.
            var fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                Logger.Debug("--- failed; client exe does not exist");
                return false;
            }

            return true;
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void SetDirectoryPermissionsToEveryOne(string path)
        {
            // Adds one Allow rule for the world SID (Everyone) that is inherited by subfolders and
            // files. The granted set leaves out ChangePermissions, TakeOwnership and
            // DeleteSubdirectoriesAndFiles, so this rule does not let Everyone change the ACL or
            // take ownership.
            var directorySecurity = Directory.GetAccessControl(path);
            var account = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            directorySecurity.AddAccessRule(
                new FileSystemAccessRule(
                    account,
                    FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes |
                    FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions |
                    FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

            // set changed rules back on directory
            Directory.SetAccessControl(path, directorySecurity);
        }

        public string[] GetDirectoryFiles(string folderPath, string searchPattern)
        {
            return Directory.GetFiles(folderPath, searchPattern);
        }

        /// <summary>
        /// Throws if destFileName already exists; the overload below can overwrite it.
        /// </summary>
        public void CopyFile(string sourceFileName, string destFileName)
        {
            File.Copy(sourceFileName, destFileName);
        }

        public void CopyFile(string sourceFileName, string destFileName, bool overWrite)
        {
            File.Copy(sourceFileName, destFileName, overWrite);
        }

        /// <summary>
        /// Copies depth-first: first the files at this level, each overwriting a target with the
        /// same name, then each subfolder by recursion. For src holding a.txt and sub\b.txt, dest
        /// gets a.txt, then sub\b.txt. Files that exist only in the destination are kept, and
        /// nothing already copied is undone if a later copy throws.
        /// </summary>
        public void CopyDirectoryRecursive(string sourceDirName, string destDirName)
        {
            var dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            // Get the subdirectories for the specified directory.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // recursively copy subdirectories
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                CopyDirectoryRecursive(subdir.FullName, temppath);
            }
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// With recursive set to false, Directory.Delete throws on a folder that is not empty.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Tries an immediate delete. If that throws for any reason, it calls MoveFileEx with a
        /// null target and DelayUntilReboot, which asks Windows to remove the file at the next
        /// restart. Neither failure is rethrown; the outcome shows up only in the log.
        /// </summary>
        public void DeleteFileOnRebootIfNecessary(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                /* we can only shedule one of the caught exceptions for deletion. If we are trying to delete 
                     * a directory or we do not have sufficient permissions then we still wont be able to delete. Therefore
                     * we do not try to differentiate between the different exceptions or check permissions before trying to
                     * schedule a deletion at reboot.
                     */
                Logger.Debug("Delete file failed, filePath: '" + filePath + "', exception: ", e);
                if (!NativeMethods.NativeMethods.MoveFileEx(filePath, null, MoveFileFlags.DelayUntilReboot))
                {
                    Logger.Debug("couldn't schedule file for deletion");
                    return;
                }

                Logger.Debug("successfully scheduled file for deletion");
            }
        }

        public string AddVersionNrAndTimestampToFileName(string filename, Version version, DateTime timestamp)
        {
            string correctedName;
            try
            {
                string tmpFilename = Path.GetFileNameWithoutExtension(filename);
                correctedName = tmpFilename + "_" + version.Major + "_" + version.Minor + "_" + version.Build + "_" +
                                version.Revision + "_" + timestamp.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) +
                                Path.GetExtension(filename);
            }
            catch (Exception e)
            {
                Logger.Debug("AddVersionNrAndTimestampToFileName failed with exception ", e);
                correctedName = null;
            }

            return correctedName;
        }

        /// <summary>
        /// Parses the file's FileVersion resource string with the Version constructor. A missing
        /// file, an absent version string, or text that is not plain dotted numbers makes it log
        /// and return null.
        /// </summary>
        public Version GetVersion(string sourceFile)
        {
            try
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(sourceFile);
                return new Version(versionInfo.FileVersion);
            }
            catch (Exception e)
            {
                Logger.Debug("GetVersion failed with exception: ", e);
                return null;
            }
        }
    }
}
