/*
 * Gathers file and directory operations in one interface. It covers checking that a file or
 * directory exists, creating, listing, copying and deleting, and changing a directory's
 * permissions. It also has helpers that read a file's Version and build a file name from a Version
 * and a timestamp. Copying comes in single-file, overwrite and recursive-directory forms.
 */
using System;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem
{
    public interface IFileSystemService
    {
        bool FileExists(string fileName);

        bool DirectoryExists(string path);

        void CreateDirectory(string path);

        void SetDirectoryPermissionsToEveryOne(string path);

        string[] GetDirectoryFiles(string folderPath, string searchPattern);

        void CopyFile(string sourceFileName, string destFileName);

        void CopyFile(string sourceFileName, string destFileName, bool overWrite);

        void CopyDirectoryRecursive(string sourceDirName, string destDirName);

        void DeleteFile(string path);

        void DeleteDirectory(string path, bool recursive);

        void DeleteFileOnRebootIfNecessary(string filePath);

        string AddVersionNrAndTimestampToFileName(string filename, Version version, DateTime timestamp);

        Version GetVersion(string sourceFile);
    }
}
