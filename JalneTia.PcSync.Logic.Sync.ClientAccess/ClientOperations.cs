namespace JalneTia.PcSync.Logic.Sync.ClientAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security;

    using Microsoft.VisualBasic.FileIO;

    using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
    using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;

    /// <summary>
    /// Provides services to perform operations on a file system.
    /// </summary>
    public class ClientOperations : IClientOperations
    {
        /// <summary>
        /// NLog logger created with the current class name.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger(); // NOTE: logger instance names (variable names) should not be changed for all logger used in this project.

        /// <summary>
        /// The forwarder of abort signals raised by the caller.
        /// </summary>
        private readonly IAbortForwarder abortForwarder;

        /// <summary>
        /// The download area directory provider.
        /// </summary>
        private readonly IDownloadArea downloadArea;

        /// <summary>
        /// The transfer area directory provider.
        /// </summary>
        private readonly ITransferDir transferDir;

        /// <summary>
        /// The generator for rename candidates.
        /// </summary>
        private readonly IRenameCandidateGenerator renameCandidateGenerator;

        /// <summary>
        /// The validator for etags.
        /// </summary>
        private readonly IEtagValidator etagValidator;

        /// <summary>
        /// The computer for the cDash which requires a file as parameter.
        /// </summary>
        private readonly IFileCdashComputer fileCdashComputer;

        /// <summary>
        /// The listener for operations of the local file system. Nullable to keep backwards compatibility.
        /// </summary>
        private readonly IFileDownsyncListener fileDownsyncListener;

        /// <summary>
        /// The root path of the file system.
        /// </summary>
        private readonly string rootPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientOperations" /> class.
        /// </summary>
        /// <param name="abortForwarder">An abort forwarder instance.</param>
        /// <param name="downloadArea">The download area directory provider.</param>
        /// <param name="transferDir">The transfer area directory provider.</param>
        /// <param name="renameCandidateGenerator">The generator for rename candidates.</param>
        /// <param name="etagValidator">The validator for etags.</param>
        /// <param name="fileCdashComputer">The computer for the cDash which requires a file as parameter.</param>
        /// <param name="fileDownsyncListener">The listener for operations of the local file system.</param>
        /// <param name="rootPath">The root path of the file system.</param>
        /// <exception cref="ArgumentNullException">abortForwarder | downloadArea | transferDir | renameCandidateGenerator | etagValidator | fileCdashComputer | fileDownsyncListener</exception>
        public ClientOperations(
            IAbortForwarder abortForwarder,
            IDownloadArea downloadArea,
            ITransferDir transferDir,
            IRenameCandidateGenerator renameCandidateGenerator,
            IEtagValidator etagValidator,
            IFileCdashComputer fileCdashComputer,
            IFileDownsyncListener fileDownsyncListener,
            string rootPath)
        {
            if (Equals(abortForwarder, null))
            {
                throw new ArgumentNullException("abortForwarder");
            }

            if (Equals(downloadArea, null))
            {
                throw new ArgumentNullException("downloadArea");
            }

            if (Equals(transferDir, null))
            {
                throw new ArgumentNullException("transferDir");
            }

            if (Equals(renameCandidateGenerator, null))
            {
                throw new ArgumentNullException("renameCandidateGenerator");
            }

            if (Equals(etagValidator, null))
            {
                throw new ArgumentNullException("etagValidator");
            }

            if (Equals(fileCdashComputer, null))
            {
                throw new ArgumentNullException("fileCdashComputer");
            }

            if (Equals(fileDownsyncListener, null))
            {
                throw new ArgumentNullException("fileDownsyncListener");
            }

            this.abortForwarder = abortForwarder;
            this.downloadArea = downloadArea;
            this.transferDir = transferDir;
            this.renameCandidateGenerator = renameCandidateGenerator;
            this.etagValidator = etagValidator;
            this.fileCdashComputer = fileCdashComputer;
            this.fileDownsyncListener = fileDownsyncListener;
            // Same root normalisation as ClientInspector. Both classes must agree on it, or
            // inspected paths and operated paths would diverge.
            this.rootPath = Path.GetFullPath(rootPath);

            Logger.Debug("root path: " + this.rootPath);
        }

        /// <summary>
        /// Moves the directory in the client file system to the trash bin if they are equal.
        /// If they are not equal a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to move.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public void MoveDirectoryToTrashIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag)
        {
            // Order in every operation: abort check, then the etag precondition, then the file
            // system call. A mismatch throws PreconditionFailedSyncException before anything on
            // disk is touched.
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to move dir to trash");
            }

            try
            {
                // The VisualBasic FileSystem API is used because System.IO cannot send items to
                // the recycle bin. OnlyErrorDialogs means the user may see an error dialog, but no
                // progress dialog.
                FileSystem.DeleteDirectory(this.GetNativePath(sourcePath), UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
            }
            catch (Exception ex)
            {
                // Mapping order matters. First an abort, then session-stop types, then per-path
                // restart types. Anything unmapped is rethrown unchanged.
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Moves the file in the client file system to the trash bin if they are equal. The attributes are changed to impose overwriting.
        /// If they are not equal a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to move.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public void MoveFileToTrashIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to move file to trash");
            }

            try
            {
                FileSystem.DeleteFile(this.GetNativePath(sourcePath), UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Moves the file in the client file system if they are equal. The attributes are changed to impose overwriting.
        /// The source node is moved or renamed to the given path.
        /// If the source etag does not match a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to move.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <param name="destinationParentPath">The destination parent path to move the file to.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public void MoveFileIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag, NodePath destinationParentPath)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to move file");
            }

            try
            {
                var fileName = sourcePath.Name;
                var destinationPath = destinationParentPath.AppendName(fileName);

                var sourceNativePath = this.GetNativePath(sourcePath);
                var destinationNativePath = this.GetNativePath(destinationPath);
                
                // Setting Attributes on the FileInfo clears read-only, hidden and system flags on
                // disk at once. Without this, a read-only source could make the move fail. The
                // variable itself is never read again.
                var fileInfo = new FileInfo(sourceNativePath) {
                                     Attributes = FileAttributes.Normal
                                 };

                // The destination name is the source file name placed under the new parent. An
                // existing file at the destination makes the move fail, and that failure is mapped
                // below.
                FileSystem.MoveFile(sourceNativePath, destinationNativePath, UIOption.OnlyErrorDialogs);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Copies the file in the client file system if they are equal. The attributes are changed to impose overwriting.
        /// The source node is copied to the given path.
        /// If the source etag does not match a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to copy.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <param name="destinationParentPath">The destination parent path to copy the file to.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public void CopyFileIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag, NodePath destinationParentPath)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to copy file");
            }

            try
            {
                var fileName = sourcePath.Name;
                var destinationPath = destinationParentPath.AppendName(fileName);

                var sourceNativePath = this.GetNativePath(sourcePath);
                var destinationNativePath = this.GetNativePath(destinationPath);

                var fileInfo = new FileInfo(sourceNativePath)
                {
                    Attributes = FileAttributes.Normal
                };

                // Copy keeps the source in place. Its attributes are still reset to Normal by the
                // step above.
                FileSystem.CopyFile(sourceNativePath, destinationNativePath, UIOption.OnlyErrorDialogs);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Renames the file in the client file system if they are equal. The attributes are changed to impose overwriting.
        /// The source node is moved or renamed to the given path.
        /// If the source etag does not match a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to move.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <param name="newFileName">The new file name.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public void RenameFileIfNotChanged(IContext context, NodePath sourcePath, string sourceEtag, string newFileName)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to rename file");
            }

            try
            {
                // A rename always stays in the same parent folder. Only the last name segment
                // changes.
                var destinationPath = sourcePath.ParentPath.AppendName(newFileName);
                var sourceNativePath = this.GetNativePath(sourcePath);
                var destinationNativePath = this.GetNativePath(destinationPath);
                
                var fileInfo = new FileInfo(sourceNativePath) {
                                     Attributes = FileAttributes.Normal
                                 };

                // this should be atomic (in contrast to Sync.GenericFileRename)
                System.IO.File.Move(sourceNativePath, destinationNativePath);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Creates a new directory in the client file system if the directory does not already exist.
        /// If the directory exists a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="parentPath">The parent path to the new directory.</param>
        /// <param name="newDirectoryName">The new directory name.</param>
        /// <exception cref="PreconditionFailedSyncException">dir exists, but should not</exception>
        public void CreateDirectoryIfMissing(IContext context, NodePath parentPath, string newDirectoryName)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            var destinationPath = parentPath.AppendName(newDirectoryName);

            try
            {
                var destinationNativePath = this.GetNativePath(destinationPath);

                // An already existing folder is a precondition failure and not a success. This
                // lets the caller re-inspect instead of assuming the folder is its own.
                if (System.IO.Directory.Exists(destinationNativePath))
                {
                    // This exception is thrown inside the try block, so it also passes through the
                    // catch mapping. It is neither an IO nor a security type, so it is rethrown
                    // unchanged.
                    throw new PreconditionFailedSyncException(context, "tried to create missing dir");
                }

                var directoryInfo = new DirectoryInfo(destinationNativePath);
                directoryInfo.Create();
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Auto-renames the file in the client file system if they are equal. The attributes are changed to impose overwriting.
        /// The source node is moved or renamed to the given path if there are no name conflicts.
        /// Existing file names are skipped until a unique auto-rename candidate is found.
        /// If the etag does not match a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourcePath">The source path to move.</param>
        /// <param name="sourceEtag">The source content etag.</param>
        /// <param name="oldFileName">The old file name.</param>
        /// <param name="namesToSkip">The names to skip.</param>
        /// <param name="maxFileNameLength">The maximally allowed file name length.</param>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        /// <exception cref="SessionStopAutoRenameFailedException">the candidates for the new file name are exhausted</exception>
        public void AutoRenameFileIfNotChanged(
            IContext context, NodePath sourcePath, string sourceEtag, 
            string oldFileName, ICollection<string> namesToSkip, int maxFileNameLength)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourcePath, sourceEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to auto-rename file");
            }

            try
            {
                var sourceNativePath = this.GetNativePath(sourcePath);

                var destinationParentPath = sourcePath.ParentPath;
                var candidates = this.renameCandidateGenerator.GetCandidates(oldFileName, maxFileNameLength);

                // Candidates are tried in the order the generator yields them. A candidate is
                // skipped if it appears in namesToSkip, or if a file or folder with that name
                // already exists on disk.
                foreach (var candidate in candidates)
                {
                    if (namesToSkip.Contains(candidate))
                    {
                        continue;
                    }

                    var destinationPath = destinationParentPath.AppendName(candidate);

                    var destinationNativePath = this.GetNativePath(destinationPath);

                    if (System.IO.File.Exists(destinationNativePath) || System.IO.Directory.Exists(destinationNativePath))
                    {
                        continue;
                    }

                    var fileInfo = new FileInfo(sourceNativePath) {
                                         Attributes = FileAttributes.Normal
                                     };

                    // this should be atomic (in contrast to Sync.GenericFileRename)
                    File.Move(sourceNativePath, destinationNativePath);
                    // Returns after the first successful move. Falling out of the loop means every
                    // candidate was skipped.
                    return;
                }
            }
            catch (IOException ex)
            {
                // Exception for auto-rename could lead to an endless cycle. Therefore restart synchronization on this node with re-inspect (e.g. after another application has released the file).
                throw new PreconditionFailedSyncException(context, "rename failed", ex);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }

            // Reached only when no candidate was usable, for example when the generator yields
            // nothing. This stops the session rather than retrying this path.
            throw new SessionStopAutoRenameFailedException(context, "all candidates for file rename are exhausted");
        }

        /// <summary>
        /// Saves the specified source file to transfer area if both are equal.
        /// The transfer area is cleaned up before so that it contains no other files.
        /// The original file is except the file attribute system which is activated during the transfer (it is restored at activation).
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="sourceFileNodePath">The path of the source file.</param>
        /// <param name="sourceFileEtag">The etag of the source file which must match the file.</param>
        /// <returns>Returns the (new) content etag the file file in the transfer.</returns>
        /// <exception cref="PreconditionFailedSyncException">path etag in file sys does not match expected one before operation</exception>
        public string SaveFileToTransferAreaIfSourceFileNotChanged(IContext context, NodePath sourceFileNodePath, string sourceFileEtag)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            if (!this.etagValidator.ValidateEtag(sourceFileNodePath, sourceFileEtag))
            {
                throw new PreconditionFailedSyncException(context, "tried to save file to transfer area");
            }

            try
            {
                // The transfer folder is emptied first, so it only ever holds the one file being
                // staged.
                this.transferDir.CleanupTransferDir();

                var sourceFileNativePath = this.GetNativePath(sourceFileNodePath);

                var fileInfo = new FileInfo(sourceFileNativePath) {
                                     Attributes = FileAttributes.Normal
                                 };

                // The returned etag belongs to the staged copy. The source can change after this
                // step without affecting it.
                return this.transferDir.CopyToTransferDir(sourceFileNativePath);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Loads the file into the destination file system from the transfer area and clears the entry from the download area.
        /// If the destination file exists a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="destinationFileNodePath">The destination file node path, not existing.</param>
        /// <param name="sourceFileContentEtag">The source file content etag.</param>
        /// <param name="createdTime">The created time.</param>
        /// <param name="lastModifiedTime">The last modified time.</param>
        /// <exception cref="PreconditionFailedSyncException">dest file exists, but should not</exception>
        public void LoadFileFromDownloadAreaIfDestinationFileMissing(IContext context, NodePath destinationFileNodePath, string sourceFileContentEtag, Utc createdTime, Utc lastModifiedTime)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            try
            {
                var nativePath = this.GetNativePath(destinationFileNodePath);
                var fileInfo = new FileInfo(nativePath);

                // A destination that already exists is a precondition failure. The file is not
                // overwritten.
                if (fileInfo.Exists)
                {
                    throw new PreconditionFailedSyncException(context, "tried to load file from transfer area if dest file missing");
                }

                // The download item is looked up by the content etag of the source, not by the
                // destination path.
                var fileItem = this.downloadArea.GetFileItem(sourceFileContentEtag);

                // The file is copied and not moved, so the downloaded data stays until Clear below
                // runs. The overwrite flag only matters if a file appears after the Exists check.
                System.IO.File.Copy(fileItem.GetDataPath(), nativePath, true);

                // Times are set after the copy, because writing the file would otherwise change
                // LastWriteTime again.
                fileInfo.CreationTime = createdTime.ToDateTime();
                fileInfo.LastWriteTime = lastModifiedTime.ToDateTime();

                // Download data is cleared only after the local file is in place. A failure before
                // this point leaves the data for a retry.
                fileItem.Clear(); // client file system modification happened, now clear our dl data

                // notify native fs
                var fileDownsyncInfo = new FileDownsyncInfo(fileInfo.Name, FileDownsyncInfo.SyncResult.Added);
                this.fileDownsyncListener.FileDownsynced(fileDownsyncInfo);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Loads the file into the destination file system from the transfer area and clears the entry from the download area.
        /// If the destination etag does not match a <see cref="PreconditionFailedSyncException" /> is thrown.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="destinationFileNodePath">The destination file node path, existing.</param>
        /// <param name="destinationFileEtag">The destination file etag.</param>
        /// <param name="sourceFileContentEtag">The source file content etag.</param>
        /// <param name="createdTime">The created time.</param>
        /// <param name="lastModifiedTime">The last modified time.</param>
        /// <exception cref="PreconditionFailedSyncException">dest file exists and exp etag does not match etag in file sys before operation</exception>
        public void LoadFileFromDownloadAreaIfDestinationFileNotChanged(IContext context, NodePath destinationFileNodePath, string destinationFileEtag, string sourceFileContentEtag, Utc createdTime, Utc lastModifiedTime)
        {
            this.abortForwarder.ThrowExceptionIfAborted(context);

            try
            {
                var nativePath = this.GetNativePath(destinationFileNodePath);
                var fileInfo = new FileInfo(nativePath);

                // Both checks are needed. The file must still exist, and it must match the
                // expected etag, so concurrent local edits are never overwritten.
                if (!fileInfo.Exists || !this.etagValidator.ValidateEtag(destinationFileNodePath, destinationFileEtag))
                {
                    throw new PreconditionFailedSyncException(context, "tried to load file from transfer area if dest file not changed");
                }

                var fileItem = this.downloadArea.GetFileItem(sourceFileContentEtag);

                var sourceFileNativePath = fileItem.GetDataPath();

                // The destination's attributes are reset so that a read-only destination does not
                // block the overwriting copy.
                fileInfo.Attributes = FileAttributes.Normal;
                System.IO.File.Copy(sourceFileNativePath, nativePath, true);

                fileInfo.CreationTime = createdTime.ToDateTime();
                fileInfo.LastWriteTime = lastModifiedTime.ToDateTime();

                fileItem.Clear(); // client file system modification happened, now clear our dl data

                // notify native fs
                var fileDownsyncInfo = new FileDownsyncInfo(fileInfo.Name, FileDownsyncInfo.SyncResult.Replaced);
                this.fileDownsyncListener.FileDownsynced(fileDownsyncInfo);
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                ThrowSessionStopExceptionIfMappingFound(ex, context);
                ThrowOperationRestartExceptionIfMappingFound(ex, context);

                throw;
            }
        }

        /// <summary>
        /// Clears the specified entry in the download area.
        /// </summary>
        /// <param name="sourceFileContentEtag">The file content etag.</param>
        public void ClearFileFromDownloadArea(string sourceFileContentEtag)
        {
            this.downloadArea.GetFileItem(sourceFileContentEtag).Clear();
        }

        /// <summary>
        /// Computes and returns the specified cDash.
        /// If an Exception is thrown, the methods probably did not finish and did not cache the cDash.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="contentEtag">The content etag of the file whose cDash to compute.</param>
        /// <returns>
        /// Returns the specified dash as string.
        /// </returns>
        public string ComputeFileCdash64InDownloadArea(IContext context, string contentEtag)
        {
            // Cancellation is mostly handled by the FileCdash computer. Nevertheless, do an extra
            // cancellation check here for immediate cancellation request if FileCdashComputer is still busy.
            this.abortForwarder.ThrowExceptionIfAborted(context);

            var fileItem = this.downloadArea.GetFileItem(contentEtag);

            // A cached cdash is returned without reading the file again.
            if (fileItem.HasCdash64())
            {
                return fileItem.GetCdash64();
            }

            var nativePath = fileItem.GetDataPath();
            string cdash64;

            try
            {
                // On an exception, the cdash is not cached and an abort takes precedence. Only a
                // completed computation is stored below.
                cdash64 = this.fileCdashComputer.ComputeCdash(nativePath, this.abortForwarder.Token).Cdash64;
            }
            catch (Exception)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);
                throw;
            }

            fileItem.SetCdash64(cdash64);
            return cdash64;
        }

        /// <summary>
        /// Maps (file system calls) exceptions to abort reasons (forced termination of all syncs of the current user).
        /// Mapping is done on broader exception types. Therefore only mapping base classes need to be implemented.
        /// Abort reasons must be Exceptions of type <see cref="SessionStopException" />.
        /// If no specific mapping for an exception was implemented the "original" exception is thrown outside of this method.
        /// </summary>
        /// <param name="ex">The original exception which is mapped and its successor thrown.</param>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        private static void ThrowSessionStopExceptionIfMappingFound(Exception ex, IContext context)
        {
            // Security and path-length errors stop the whole session, because retrying one path
            // would fail again the same way.
            if (ex is SecurityException)
            {
                throw new SessionStopFileSystemPermissionException(context, "mapped", ex);
            }
            if(ex is PathTooLongException)
            {
                throw new SessionStopPathTooLongException(context, "mapped", ex);
            }
        }

        /// <summary>
        /// Maps (file system calls) exceptions to restart reasons (restart synchronization on a single path).
        /// Mapping is done on broader exception types. Therefore only mapping base classes need to be implemented.
        /// Restart reasons must be Exceptions of type <see cref="OperationRestartException" />.
        /// If no specific mapping for an exception was implemented the "original" exception is thrown outside of this method.
        /// </summary>
        /// <param name="ex">The original exception which is mapped and its successor thrown.</param>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        private static void ThrowOperationRestartExceptionIfMappingFound(Exception ex, IContext context)
        {
            if (ex is UnauthorizedAccessException)
            {
                throw new OperationRestartUnauthorizedAccessException(context, "mapped", ex);
            }
            // The not-found types all derive from IOException, so they must be checked before the
            // generic IOException branch or they would be mapped too broadly.
            if (ex is DriveNotFoundException || ex is DirectoryNotFoundException || ex is FileNotFoundException)
            {
                throw new OperationRestartNotFoundException(context, "mapped", ex);
            }
            if (ex is IOException)
            {
                throw new OperationRestartInputOutputException(context, "mapped", ex);
            }
        }

        /// <summary>
        /// Gets OS native path.
        /// </summary>
        /// <param name="path">The path in UIB notation to be converted.</param>
        /// <returns>
        /// Returns OS native path.
        /// </returns>
        private string GetNativePath(NodePath path)
        {
            return this.rootPath + path.ToNativeString();
        }
    }
}
