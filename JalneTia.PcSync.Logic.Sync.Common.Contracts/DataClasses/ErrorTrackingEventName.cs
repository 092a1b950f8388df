/*
 * Fixed lower-case event-name strings used to tag tracked errors: sync stops, file-system and
 * server problems, quota and traffic limits, and failures in tray-icon and scanner or worker
 * threads. Consumers read these values as plain text, so changing a string changes the event name
 * that is reported, while renaming a constant only affects code that refers to it.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    public static class ErrorTrackingEventName
    {
        /// <summary>
        /// Reported when a required condition for an operation does not hold.
        /// </summary>
        public const string PreconditionFailed = "preconditionfailed";

        public const string FileSystemEndOfStreamProblem = "filesystemendofstreamproblem";

        public const string FileSystemFileLoadProblem = "filesystemfileloadproblem";

        public const string FileSystemItemNotFound = "filesystemitemnotfound";

        public const string FileSystemUnspecifiedIoProblem = "filesystemunspecifiedioproblem";

        public const string NoConnection = "noconnection";

        public const string TemporaryProblem = "temporaryproblem";

        /// <summary>
        /// The session-stop exceptions assign this same text as a literal rather than through this
        /// constant, so both places must be changed together.
        /// </summary>
        public const string AuthorizationFailed = "authorizationfailed";

        /// <summary>
        /// Also repeated as a literal in SessionStopFileSystemPermissionException.
        /// </summary>
        public const string FileSystemPermissionProblem = "filesystempermissionproblem";

        /// <summary>
        /// Also repeated as a literal in SessionStopStorageCapacityServerException.
        /// </summary>
        public const string StorageCapacityServerExceeded = "storagecapacityserverexceeded";

        public const string StorageCapacityLocalExceeded = "storagecapacitylocalexceeded";

        public const string MaxNumberOfResourcesExceeded = "maxnumberofresourcesexceeded";

        public const string MaxNumberOfResourcesInCollectionExceeded = "maxnumberofresourcesincollectionexceeded";

        public const string FileSizeLimitExceeded = "filesizelimitexceeded";

        /// <summary>
        /// Also repeated as a literal in SessionStopPathTooLongException.
        /// </summary>
        public const string FileSystemPathTooLong = "filesystempathtoolong";

        public const string DownloadTrafficExhausted = "downloadtrafficexhausted";

        public const string UploadTrafficExhausted = "uploadtrafficexhausted";

        /// <summary>
        /// Also repeated as a literal in SessionStopSyncDirNotReadyException.
        /// </summary>
        public const string LocalSyncDirNotReady = "localsyncdirnotready";

        /// <summary>
        /// Also repeated as a literal in SessionStopAutoRenameFailedException.
        /// </summary>
        public const string FileSystemNameMappingConflict = "filesystemnamemappingconflict";

        public const string TooManyDeletionsDetected = "toomanydeletionsdetected";

        public const string FileSystemReparsePointConflict = "filesystemreparsepointconflict";

        public const string ServerProtocolFileLengthInvalid = "serverprotocolfilelengthinvalid";

        public const string ServerProtocolProblem = "serverprotocolproblem";

        public const string UnknownError = "unknownerror";

        /// <summary>
        /// This name and the next tag failures in the tray-icon user interface rather than in sync
        /// work.
        /// </summary>
        public const string CreateTaskBarIconError = "createtaskbariconerror";

        public const string SetTrayIconVisibilityError = "settrayiconvisibilityerror";

        public const string FatalClientScannerThreadError = "fatalclientscannerthreaderror";

        public const string FatalServerScannerThreadError = "fatalserverscannerthreaderror";

        public const string FatalSyncWorkerThreadError = "fatalsynkworkerthreaderror";

        public const string FolderSharingFailure = "foldersharingfailure";
    }
}
