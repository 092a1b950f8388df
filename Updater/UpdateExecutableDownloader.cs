using System;
using System.IO;
using System.Threading;
using NLog;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;



namespace Updater
{
    /// <summary>
    /// Provides operations to download the update executable
    /// </summary>
    public class UpdateExecutableDownloader : IUpdateExecutableDownloader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// The file downloader, an instance of the File Transfer component
        /// </summary>
        private readonly IFileDownloader fileDownloader;

        /// <summary>
        /// The file MD5 computer, an instance of the File Utiltity component
        /// </summary>
        private readonly IFileMd5Computer fileMd5Computer;

        /// <summary>
        /// The file system service, an instance of the File Transfer component
        /// </summary>
        private readonly IFileSystemService fileSystemService;

        /// <summary>
        /// provides the update folder operations
        /// </summary>
        private readonly IUpdateFolderOperations updateFolderOperations;

        private readonly string sourceBaseUrl;



        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateExecutableDownloader" /> class.
        /// </summary>
        /// <param name="fileDownloader">The file downloader, an instance of the File Transfer component</param>
        /// <param name="fileMd5Computer">The file MD5 computer, an instance of the File Utility component</param>
        /// <param name="fileSystemService">The file system service, an instance of the File Transfer component</param>
        /// <param name="updateFolderOperations">Provides the update folder operations</param>
        /// <param name="sourceBaseUrl">The source base URL</param>
        /// <exception cref="System.ArgumentNullException">
        /// fileDownloader
        /// or
        /// fileMd5Computer
        /// or
        /// fileSystemService
        /// or
        /// updateFolderOperations
        /// </exception>
        public UpdateExecutableDownloader(
            IFileDownloader fileDownloader,
            IFileMd5Computer fileMd5Computer,
            IFileSystemService fileSystemService,
            IUpdateFolderOperations updateFolderOperations,
            string sourceBaseUrl)
        {
            if (fileDownloader == null)
            {
                throw new ArgumentNullException("fileDownloader");
            }
            if (fileMd5Computer == null)
            {
                throw new ArgumentNullException("fileMd5Computer");
            }
            if (fileSystemService == null)
            {
                throw new ArgumentNullException("fileSystemService");
            }
            if (updateFolderOperations == null)
            {
                throw new ArgumentNullException("updateFolderOperations");
            }
            if (String.IsNullOrEmpty(sourceBaseUrl))
            {
                throw new ArgumentException("must not be null or empty", "sourceBaseUrl");
            }

            this.fileDownloader = fileDownloader;
            this.fileMd5Computer = fileMd5Computer;
            this.fileSystemService = fileSystemService;
            this.updateFolderOperations = updateFolderOperations;
            this.sourceBaseUrl = sourceBaseUrl;
        }



        /// <summary>
        /// Performs the streaming download of the update executable and validates its checksum.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file</param>
        /// <param name="md5Hash">The MD5 hash.</param>
        /// <param name="version">The version.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="System.IO.InvalidDataException">
        /// downloaded file is not checksum valid
        /// </exception>
        /// <exception cref="System.IO.InvalidDataException">md5 does not match</exception>
        public void DownloadAndValidate(string sourceFileName, string md5Hash, Version version, CancellationToken cancellationToken)
        {
            // CreateFolder swallows its own errors, so a missing folder only shows up later as a
            // download or move failure.
            updateFolderOperations.CreateFolder();

            string destinationFilePath = updateFolderOperations.ComposeExePath(version);

            // check if there is already a file
            // file name is distinct by product version
            // thus file name includes download source, rollout id, whatever, doesn't matter.
            // matching version meens matching content
            if (fileSystemService.FileExists(destinationFilePath))
            {
                Logger.Debug("update executable has already been downloaded and validated");
                return;
            }

            string destinationFilePathTemp = updateFolderOperations.ComposeTempExePath(version);

            // fix for improper exits on debug: temp file might exist
            // we just delete a fragment of an old download
            if (fileSystemService.FileExists(destinationFilePathTemp))
            {
                Logger.Debug("fragment of old temp file found; we delete it now.");
                File.Delete(destinationFilePathTemp);
            }

            // Plain concatenation: sourceBaseUrl must end with "/" itself, since none is inserted
            // before sourceFileName.
            string url = sourceBaseUrl + sourceFileName;
            fileDownloader.DownloadToLocalFile(url, destinationFilePathTemp, cancellationToken);

            string validateHash = fileMd5Computer.ComputeToHex(destinationFilePathTemp, cancellationToken);

            // Case-insensitive so upper- or lower-case hex digits both match. On mismatch the temp
            // file stays and is deleted on the next attempt.
            if (validateHash.Equals(md5Hash, StringComparison.OrdinalIgnoreCase) == false)
            {
                throw new InvalidDataException("md5 does not match");
            }

            // Moved only after validation. The temp name ("tmp-setup-…tmp") never matches
            // SearchPattern, so a partial file is never offered for install.
            File.Move(destinationFilePathTemp, destinationFilePath);
        }
    }
}
