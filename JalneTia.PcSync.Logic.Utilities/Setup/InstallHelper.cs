/*
 * Records which products each user has installed in a shared JSON file under the common
 * application data folder. Adding and removing both read the file, change the list and write it
 * back while holding a FileLocker on the file for the whole read-modify-write. A product record is
 * matched by name and user, case-insensitively, and the version is only stored.
 * RemoveProductFromConfigFile reports when the list has become empty, which is when
 * DeleteConfigFile can remove the file.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;
    using System.IO;
    using System.Security;

    using Contracts.FileSystem;
    using Contracts.Json;
    using Contracts.Processes;

    using Processes;

    using NLog;

    public class InstallHelper : IInstallHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IJsonService jsonService;

        private readonly IProcessService processService;

        private readonly IFileSystemService fileSystemService;

        private readonly string productName;

        private readonly string productVersion;

        private readonly string configFolderPath;

        private readonly string configFilePath;

        public InstallHelper(IJsonService jsonService, IProcessService processService, IFileSystemService fileSystemService, string productName, string productVersion)
        {
            if (jsonService == null)
            {
                throw new ArgumentNullException("jsonService");
            }

            if (processService == null)
            {
                throw new ArgumentNullException("processService");
            }

            if (fileSystemService == null)
            {
                throw new ArgumentNullException("fileSystemService");
            }

            if (string.IsNullOrEmpty(productName))
            {
                throw new ArgumentNullException("productName");
            }

            if (string.IsNullOrEmpty(productVersion))
            {
                throw new ArgumentNullException("productVersion");
            }

            this.jsonService = jsonService;
            this.processService = processService;
            this.fileSystemService = fileSystemService;
            this.productVersion = productVersion;
            this.productName = productName;
            // The folder sits under the machine-wide application data folder rather than a user
            // profile, so every user's installs share the same file.
            this.configFolderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Fabrikam Sync");
            this.configFilePath = Path.Combine(this.configFolderPath, "Config.json");
        }

        public void AddProductToConfigFile()
        {
            // Folder creation errors are logged inside CreateConfigFolder and not rethrown, so
            // this method carries on to the file operations.
            this.CreateConfigFolder();

            var currentUserName = this.processService.GetCurrentUserName();
            using (var fileLocker = new FileLocker(this.configFilePath))
            {
                fileLocker.Acquire();

                var configData = this.jsonService.ParseJsonFile<ConfigData>(this.configFilePath);

                // Any existing record for this product and user is removed before adding, so
                // reinstalling or upgrading replaces the entry: a stored version 1.0 record
                // becomes a single 2.0 record.
                if (configData != null)
                {
                    this.RemoveProductFromConfigData(configData, currentUserName);
                }
                else
                {
                    // When the file yields no data, a new empty config is started.
                    configData = new ConfigData();
                }

                configData.InstalledProducts.Add(
                    new InstalledProduct
                    {
                        ProductName = this.productName, ProductVersion = this.productVersion, User = currentUserName
                    });

                this.jsonService.CreateJsonFile<ConfigData>(this.configFilePath, configData);

                fileLocker.Release();
            }
        }

        public bool RemoveProductFromConfigFile()
        {
            // Stays false when the config cannot be read, so an unreadable file is not reported as
            // emptied.
            var isLastRecordRemoved = false;
            var currentUserName = this.processService.GetCurrentUserName();
            using (var fileLocker = new FileLocker(this.configFilePath))
            {
                fileLocker.Acquire();

                var configData = this.jsonService.ParseJsonFile<ConfigData>(this.configFilePath);

                if (configData != null)
                {
                    this.RemoveProductFromConfigData(configData, currentUserName);
                    this.jsonService.CreateJsonFile<ConfigData>(this.configFilePath, configData);
                    // True only when no records of any product or user remain: with records for
                    // users U1 and U2, removing U1 gives false, and removing U2 afterwards gives
                    // true.
                    isLastRecordRemoved = configData.InstalledProducts.Count == 0;
                }

                fileLocker.Release();
            }

            return isLastRecordRemoved;
        }

        /// <summary>
        /// Failures are logged and swallowed, so deletion is best effort.
        /// </summary>
        public void DeleteConfigFile()
        {
            try
            {
                this.fileSystemService.DeleteFile(this.configFilePath);
            }
            catch (Exception e)
            {
                Logger.Debug("couldn't delete json config file, exception: ", e);
            }
        }

        private void RemoveProductFromConfigData(ConfigData configData, string currentUserName)
        {
            configData.InstalledProducts.RemoveAll(x => x.ProductName.Equals(this.productName, StringComparison.OrdinalIgnoreCase) && x.User.Equals(currentUserName, StringComparison.OrdinalIgnoreCase));
        }

        private void CreateConfigFolder()
        {
            try
            {
                var directoryPath = this.configFolderPath;
                if (!this.fileSystemService.DirectoryExists(directoryPath))
                {
                    this.fileSystemService.CreateDirectory(directoryPath);
                }

                // Only an elevated process opens the folder's permissions to everyone; a
                // non-elevated one leaves them as they are.
                if (this.processService.IsProcessElevated())
                {
                    this.fileSystemService.SetDirectoryPermissionsToEveryOne(directoryPath);
                }
            }
            catch (Exception e)
            {
                Logger.Debug("CreateConfigfolder throws exception: ", e);
            }
        }
    }
}
