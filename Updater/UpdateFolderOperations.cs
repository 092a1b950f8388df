using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;



namespace Updater
{
    /// <summary>
    /// Provides update folder operations like searching, creating & deleting
    /// </summary>
    public class UpdateFolderOperations : IUpdateFolderOperations
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // protoype: "setup-9.6.3.0.exe"
        private const string UpdatePackagePrefix = "setup-";
        private const string UpdatePackageExtension = ".exe";

        // protoype: "tmp-setup-1.0.0.tmp"
        private const string UpdateTempPackagePrefix = "tmp-setup-";
        private const string UpdateTempPackageExtension = ".tmp";

        /// <summary>
        /// Matches final package names only; temp files are excluded by their prefix and extension.
        /// </summary>
        private const string SearchPattern = "setup-*.exe";



        /// <summary>
        /// The local product's version, instanced of ProductInfo implementing IProductInfo
        /// </summary>
        private readonly Version localProductVersion;

        /// <summary>
        /// the file system service, instanced of FileSystemService in Generic Services
        /// </summary>
        private readonly IFileSystemService fileSystemService;



        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateFolderOperations"/> class.
        /// </summary>
        /// <param name="localProductVersion">The local product's version</param>
        /// <param name="fileSystemService">The file system service, instanced of FileSystemService in Generic Services</param>
        /// <param name="folderPath">The update folder path</param>
        public UpdateFolderOperations(Version localProductVersion, IFileSystemService fileSystemService, string folderPath)
        {
            if (localProductVersion == null)
            {
                throw new ArgumentNullException("localProductVersion");
            }
            if (fileSystemService == null)
            {
                throw new ArgumentNullException("fileSystemService");
            }
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException("value must not be null or empty", "folderPath");
            }
            if (folderPath.EndsWith(@"\") == false)
            {
                throw new ArgumentException(@"value must end with \", "folderPath");
            }

            this.localProductVersion = localProductVersion;
            this.fileSystemService = fileSystemService;

            FolderPath = folderPath;
        }



        /// <summary>
        /// Gets the folder path.
        /// </summary>
        /// <value>The folder path.</value>
        public string FolderPath { get; private set; }



        /// <summary>
        /// Tries to create the folder
        /// </summary>
        public void CreateFolder()
        {
            // Failures are logged, never thrown.
            try
            {
                if (fileSystemService.DirectoryExists(FolderPath) == false)
                {
                    fileSystemService.CreateDirectory(FolderPath);
                }
            }
            catch (Exception exception)
            {
                Logger.Debug("failed to create update folder; exception: ", exception);
            }
        }

        /// <summary>
        /// Deletes the folder and all files within
        /// </summary>
        public void DeleteFolder()
        {
            try
            {
                if (fileSystemService.DirectoryExists(FolderPath))
                {
                    // recursion = true
                    fileSystemService.DeleteDirectory(FolderPath, true);
                }
            }
            catch (Exception exception)
            {
                Logger.Debug("failed to delete update folder; exception: ", exception);
            }
        }

        /// <summary>
        /// Composes the temporary update exe file path using the version of the update package file
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>The temporary update exe file path</returns>
        public string ComposeTempExePath(Version version)
        {
            return FolderPath + UpdateTempPackagePrefix + version + UpdateTempPackageExtension;
        }

        /// <summary>
        /// Composes the update exe file path using the version of the update package file
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>The update exe file path</returns>
        public string ComposeExePath(Version version)
        {
            return FolderPath + UpdatePackagePrefix + version + UpdatePackageExtension;
        }

        /// <summary>
        /// Checks whether an update is available
        /// </summary>
        /// <returns>Returns the path to the update file whether available; otherwise null</returns>
        public string GetUpdateExePathIfAvailable()
        {
            try
            {
                // Any exception, such as a missing folder, returns null and counts as no update
                // available.
                string[] filePaths = fileSystemService.GetDirectoryFiles(FolderPath, SearchPattern);

                return GetLatestUpdatePackageFilePathIfNewerVersion(filePaths);
            }
            catch (Exception exception)
            {
                Logger.Debug("Exception", exception);
                return null;
            }
        }

        /// <summary>
        /// Tries to parse the version of the specified exe file name.
        /// </summary>
        /// <param name="exeFileName">The exe file path.</param>
        /// <returns>Returns the parse version whether possible; otherwise null</returns>
        public Version ExtractVersionFromExeFileName(string exeFileName)
        {
            try
            {
                // Expects a bare file name, not a path; prefix and extension match
                // case-insensitively.
                if (exeFileName.StartsWith(UpdatePackagePrefix, StringComparison.OrdinalIgnoreCase) == false)
                {
                    return null;
                }

                if (exeFileName.EndsWith(UpdatePackageExtension, StringComparison.OrdinalIgnoreCase) == false)
                {
                    return null;
                }

                string version = exeFileName.Substring(UpdatePackagePrefix.Length, exeFileName.Length - UpdatePackagePrefix.Length - UpdatePackageExtension.Length);
                return new Version(version);
            }
            catch (Exception exception)
            {
                Logger.Debug("Exception", exception);
                return null;
            }
        }



        /// <summary>
        /// Picks the highest parsed version among the files; on equal versions the first one listed
        /// is kept. Returns it only if strictly newer than the local product version; equal or
        /// older gives null, which makes the installer delete the folder.
        /// </summary>
        private string GetLatestUpdatePackageFilePathIfNewerVersion(IEnumerable<string> filePaths)
        {
            Version highestUpdateExeFileVersion = null;
            string highestPackagePath = null;

            foreach (string filePath in filePaths)
            {
                string fileName = Path.GetFileName(filePath);
                Version currentUpdateExeFileVersion = ExtractVersionFromExeFileName(fileName);
                if (currentUpdateExeFileVersion != null)
                {
                    Logger.Debug("Found package: ", filePath);

                    if (highestUpdateExeFileVersion == null || currentUpdateExeFileVersion.CompareTo(highestUpdateExeFileVersion) > 0)
                    {
                        highestUpdateExeFileVersion = currentUpdateExeFileVersion;
                        highestPackagePath = filePath;
                    }
                }
            }

            if (highestUpdateExeFileVersion != null && localProductVersion.CompareTo(highestUpdateExeFileVersion) < 0)
            {
                Logger.Debug("Found matching package: ", highestPackagePath);
                return highestPackagePath;
            }

            return null;
        }
    }
}
