namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    /// <summary>
    ///   Reasons why the SyncProcessor could stop.
    /// </summary>
    public enum StopResultCode
    {
        /// <summary>
        ///   Processor is not in stopped state.
        /// </summary>
        NoError,

        /// <summary>
        ///   Temporary, the client will try to start again. There are 
        ///   different reasons (no connection, remote masterchef not reachable,
        ///   ...).
        /// </summary>
        TemporaryError,

        /// <summary>
        ///   Client has been stopped normally in-session from the outside, no error.
        /// </summary>
        NormalStop,

        /// <summary>
        ///   Session authentication failed (documented web exception), user interaction needed -> go to
        ///   offline. Manual start needed.
        /// </summary>
        AuthorizationFailed,

        /// <summary>
        /// The codes from here on have no summary. The session stop exceptions set several of them
        /// through LegacyStopResultCode.
        /// </summary>
        FileSystemPermissionProblem,

        StorageCapacityServerExceeded,

        StorageCapacityLocalExceeded,

        MaxNumberOfResourcesExceeded,

        MaxNumberOfResourcesInCollectionExceeded,

        FileSizeLimitExceeded,

        FileSystemPathTooLong,

        DownloadTrafficExhausted,

        UploadTrafficExhausted,

        /// <summary>
        /// Set by SessionStopSyncDirNotReadyException. RemoteSyncDirNotReady below is a separate
        /// code.
        /// </summary>
        LocalSyncDirNotReady,

        FileLengthInvalid,

        /// <summary>
        /// Also reported when an automatic rename fails.
        /// </summary>
        FileSystemNameMappingConflict,

        TooManyDeletionsDetected,

        FileSystemReparsePointConflict,

        ServerProtocolProblem,

        UnknownError,

        RemoteSyncDirNotReady,

        EnvironmentNotReady
    }
}
