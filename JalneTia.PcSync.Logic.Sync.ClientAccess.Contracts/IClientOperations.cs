using System.Collections.Generic;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts
{
    /// <summary>
    /// Every mutating operation here is conditional: it acts only when the etag or presence check
    /// passes, so callers can run it against a scan that may be stale without overwriting local
    /// edits made since. The download flow runs in order: save or download into the transfer area,
    /// load into place, then clear the staged file.
    /// </summary>
    public interface IClientOperations
    {
        #region move to trash

        /// <summary>
        /// Move a client-side directory to the recycle bin only if the source directory is unchanged. This operation is
        /// used for bin-sync.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the directory. Ignored.</param>
        void MoveDirectoryToTrashIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag);

        /// <summary>
        /// Move a client-side file to the recycle bin only if the source file is unchanged. This operation is
        /// used for bin-sync.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the file</param>
        void MoveFileToTrashIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag);

        #endregion

        #region copy, move and rename on client

        /// <summary>
        /// Move a client-side file only if the source file is unchanged.
        ///
        /// If the destination directory does not exist, it is created.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the file</param>
        /// <param name="destinationParentPath">path to destination parent directory</param>
        void MoveFileIfNotChanged(
            IContext context,
            NodePath sourcePath,
            string sourceEtag,
            NodePath destinationParentPath);

        /// <summary>
        /// Copy a client-side file only if the source file is unchanged.
        ///
        /// If the destination directory does not exist, it is created.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the file</param>
        /// <param name="destinationParentPath">path to destination parent directory</param>
        void CopyFileIfNotChanged(
            IContext context,
            NodePath sourcePath,
            string sourceEtag,
            NodePath destinationParentPath);

        /// <summary>
        /// Rename a client-side file only if the source file is unchanged.
        ///
        /// The file is specified by full path and etag. The new file name must not contain ':' or '/'.
        ///
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the file</param>
        /// <param name="newFileName">simple file name (not path!)</param>
        void RenameFileIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag, string newFileName);

        /// <summary>
        /// Create a client-side directory if missing.
        ///
        /// The directory is specified by full parent path and simple name. The name must not contain ':' or '/'.
        /// Should not fail if the directory already exists.
        ///
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="parentPath">client path to parent directory (can be drive)</param>
        /// <param name="newDirectoryName">simple directory name (not path!), should be short</param>
        /// </summary>
        void CreateDirectoryIfMissing(IContext context, NodePath parentPath, string newDirectoryName);

        #endregion

        #region rename for auto-rename downsync

        /// <summary>
        /// Auto-rename of a file on the client only if the source file is unchanged. Will use an auto-generated file name.
        ///
        /// The source and destination file must both exist and the destination parent directory must also exist.
        /// Files with names in namesToSkip will not be used.
        ///
        /// The new name must not be longer than maxFileNameLength.
        ///
        /// Should return the file name that was used (can be a suffix of sourcePath, e.g. "fix.jpg" or
        /// "fix(2).jpg", but the caller will know the full path because its value is unchanged).
        ///
        /// <param name="namesToSkip">set of names in the destination directory to ignore to search for a free filename</param>
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourcePath">client path</param>
        /// <param name="sourceEtag">content etag for the file</param>
        /// <param name="oldFileName">simple file name (not path!) - e.g. IMG9999.JPG</param>
        void AutoRenameFileIfNotChanged(
            IContext context,
            NodePath sourcePath,
            string sourceEtag,
            string oldFileName,
            ICollection<string> namesToSkip,
            int maxFileNameLength);

        #endregion

        #region download support

        /// <summary>
        /// Copy the contents of a source client-side file to a temp storage area only if the source file is unchanged.
        /// Should create the temp area directory (if missing) or clear it out completely (if previously existed).
        ///
        /// The source file is specified by full path and etag.
        ///
        /// <returns>full path within the client-side temp area</returns>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="sourceFileNodePath">client path</param>
        /// <param name="sourceFileEtag">content etag for the file</param>
        /// </summary>
        string SaveFileToTransferAreaIfSourceFileNotChanged(
            IContext context,
            NodePath sourceFileNodePath,
            string sourceFileEtag);

        /// <summary>
        /// Copy the contents of a client-side file from the temp storage area to a destination client-side path
        /// if the destination path is missing. Apply the given timestamps to the new node.
        ///
        /// The destination path is split in three parts: the ancestors (must all exist), the simple name of the file
        /// and the destination content etag (2 hex chars denoting the directory, then dash then string of XOR of
        /// char codes of other chars).
        ///
        /// The destination file must not exist. Will throw a JalneTia.PcSync.Logic.Sync.Common.Error.NodeAlreadyExistsException
        /// if the destination file exists (unless interrupted by user request before calling this).
        ///
        /// The timestamps must be sane (timestamps not too long ago, not in future, created <= modified). If invalid,
        /// will ignore them and instead use "now".
        ///
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="destinationFileNodePath">client path</param>
        /// <param name="sourceFileContentEtag">content etag for the source file in the transfer area (given by
        ///         ComputeDestinationEtag(); <see ref="JalneTia.PcSync.Logic.Sync.ClientAccess.ContentDashName.ComputeDestinationEtag"/></param>
        /// <param name="createdTime">timestamp in UTC in seconds since 1970</param>
        /// <param name="lastModifiedTime">timestamp in UTC in seconds since 1970</param>
        /// </summary>
        void LoadFileFromDownloadAreaIfDestinationFileMissing(
            IContext context,
            NodePath destinationFileNodePath,
            string sourceFileContentEtag,
            Utc createdTime,
            Utc lastModifiedTime);

        /// <summary>
        /// Copy the contents of a client-side file from the temp storage area to a destination client-side path
        /// if the destination path is present and unchanged. Apply the given timestamps to the new node.
        ///
        /// The destination path is split in three parts: the ancestors (must all exist), the simple name of the file
        /// and the destination content etag (2 hex chars denoting the directory, then dash then string of XOR of
        /// char codes of other chars).
        ///
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="destinationFileNodePath">client path</param>
        /// <param name="destinationFileEtag">client destination file etag</param>
        /// <param name="sourceFileContentEtag">content etag for the source file in the transfer area (given by
        ///         ComputeDestinationEtag(); <see ref="JalneTia.PcSync.Logic.Sync.ClientAccess.ContentDashName.ComputeDestinationEtag"/></param>
        /// <param name="createdTime">timestamp in UTC in seconds since 1970</param>
        /// <param name="lastModifiedTime">timestamp in UTC in seconds since 1970</param>
        /// </summary>
        void LoadFileFromDownloadAreaIfDestinationFileNotChanged(
            IContext context,
            NodePath destinationFileNodePath,
            string destinationFileEtag,
            string sourceFileContentEtag,
            Utc createdTime,
            Utc lastModifiedTime);

        /// <summary>
        /// Remove the file specified by content-etag and simple name from the client-side temp storage area.
        ///
        /// No failure if the etag is not "clean", e.g. empty string, NULL, missing file - will not delete any file.
        ///
        /// <param name="sourceFileContentEtag">content etag for the source file in the transfer area (given by
        ///         ComputeDestinationEtag(); <see ref="JalneTia.PcSync.Logic.Sync.ClientAccess.ContentDashName.ComputeDestinationEtag"/></param>
        /// </summary>
        void ClearFileFromDownloadArea(string sourceFileContentEtag);

        /// <summary>
        /// Compute CDASH64 for a file in the download area.
        ///
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="contentEtag">content etag of the file in the download area</param>
        /// </summary>
        string ComputeFileCdash64InDownloadArea(IContext context, string contentEtag);

        #endregion
    }
}
