using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using NLog;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.Representations;
using JalneTia.Communication.RestFs.Request;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    /// <summary>
    /// Implementation of interface <see cref="IServerOperations"/>.
    /// This class is thread-safe (for single syncing sessions).
    /// </summary>
    public class ServerOperations : IServerOperations
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Readonly RestFs.
        /// </summary>
        private readonly Communication.RestFs.IRestFs restFs;

        /// <summary>
        /// Readonly RestFs request creator.
        /// </summary>
        private readonly IRestFsRequestCreation restFsRequestCreation;

        /// <summary>
        /// Readonly Server inspector.
        /// </summary>
        private readonly IServerInspector serverInspector;

        /// <summary>
        /// Readonly Server Exception Mapper.
        /// </summary>
        private readonly IServerExceptionMapper serverExceptionMapper;

        /// <summary>
        /// Readonly file http client.
        /// </summary>
        private readonly IFileHttpClient fileHttpClient;

        /// <summary>
        /// Readonly download area.
        /// </summary>
        private readonly IDownloadArea downloadArea;

        /// <summary>
        /// Readonly transfer dir.
        /// </summary>
        private readonly ITransferDir transferDir;

        /// <summary>
        /// Readonly rename candidate generator.
        /// </summary>
        private readonly IRenameCandidateGenerator renameCandidateGenerator;

        /// <summary>
        /// Readonly abort forwarder.
        /// </summary>
        private readonly IAbortForwarder abortForwarder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerOperations"/> class.
        /// </summary>
        /// <param name="restFs">A service that communicates with the server.</param>
        /// <param name="restFsRequestCreation">A REST FS request creator.</param>
        /// <param name="serverInspector">A server inspector.</param>
        /// <param name="serverExceptionMapper">A server exception mapper.</param>
        /// <param name="fileHttpClient">A service used to transfer files.</param>
        /// <param name="downloadArea">The download area.</param>
        /// <param name="transferDir">The transfer dir.</param>
        /// <param name="renameCandidateGenerator">A rename candidate generator.</param>
        /// <param name="abortForwarder">An abort forwarder.</param>
        public ServerOperations(
            Communication.RestFs.IRestFs restFs,
            IRestFsRequestCreation restFsRequestCreation,
            IServerInspector serverInspector,
            IServerExceptionMapper serverExceptionMapper,
            IFileHttpClient fileHttpClient,
            IDownloadArea downloadArea,
            ITransferDir transferDir, 
            IRenameCandidateGenerator renameCandidateGenerator,
            IAbortForwarder abortForwarder)
        {
            // check parameters
            if (restFs == null)
            {
                throw new ArgumentNullException("restFs");
            }

            if (restFsRequestCreation == null)
            {
                throw new ArgumentNullException("restFsRequestCreation");
            }

            if (serverInspector == null)
            {
                throw new ArgumentNullException("serverInspector");
            }

            if (serverExceptionMapper == null)
            {
                throw new ArgumentNullException("serverExceptionMapper");
            }

            if (fileHttpClient == null)
            {
                throw new ArgumentNullException("fileHttpClient");
            }

            if (downloadArea == null)
            {
                throw new ArgumentNullException("downloadArea");
            }

            if (transferDir == null)
            {
                throw new ArgumentNullException("transferDir");
            }

            if (renameCandidateGenerator == null)
            {
                throw new ArgumentNullException("renameCandidateGenerator");
            }

            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            // store values in properties
            this.restFs = restFs;
            this.restFsRequestCreation = restFsRequestCreation;
            this.serverInspector = serverInspector;
            this.serverExceptionMapper = serverExceptionMapper;
            this.fileHttpClient = fileHttpClient;
            this.downloadArea = downloadArea;
            this.transferDir = transferDir;
            this.renameCandidateGenerator = renameCandidateGenerator;
            this.abortForwarder = abortForwarder;
        }

        /// <summary>
        /// Delete(Trash) resource if resource on server unchanged.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="sourceResource">The resource to work on.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on, if provided.</param>
        public void MoveResourceToTrashIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag)
        {
            Logger.Debug("+++");

            try
            {
                abortForwarder.ThrowExceptionIfAborted(context);

                string fileItemRequestUri = restFs.FsResource.GetUriByResourceId(sourceResource.Id);
                // Trash always goes through the alias move endpoint, with "TRASH" as the
                // destination id, whatever the resource type.
                Communication.RestFs.Resources.IFsResource requestControl = restFs.FsResourceAliasChildrenMove;

                // inspect resource to check etags
                IServerScanNode sourceResourceInspectionNode = serverInspector.InspectResource(context, sourceResource);

                // check whether etags are equal
                if (!sourceMetaEtag.Equals(sourceResourceInspectionNode.Data.MetaEtag))
                {
                    throw new PreconditionFailedSyncException(context, "mapped");
                }

                // create trash dir move request
                ChildrenMoveCopyPostRestFsRequest moveRequest = this.restFsRequestCreation.CreateRequestForChildrenMoveCopy(new Uri(fileItemRequestUri), "TRASH", false);

                // send trash dir move request
                requestControl.Post<Dictionary<string, StatusResponseEntry>>(moveRequest, this.abortForwarder.Token);
                Logger.Debug("---");
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                // The abort check comes before the mapping, so an abort during the request is
                // reported as an abort and not as a mapped server error.
                abortForwarder.ThrowExceptionIfAborted(context);
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// Move resource if order of events preserved (and destination parent resource may not have been moved).
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="sourceResource">The resource to work on.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on, if provided.</param>
        /// <param name="destinationParentResource">The destination parent dir resource.</param>
        public void MoveResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource)
        {
            Logger.Debug("+++");

            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                string sourceResourceRequestUri = this.restFs.FsResource.GetUriByResourceId(sourceResource.Id);
                // A destination that is an alias container needs the alias endpoint. All other
                // destinations use the plain children move endpoint.
                Communication.RestFs.Resources.IFsResource requestControl = destinationParentResource.Type == ResourceType.Aliascontainer 
                    ? this.restFs.FsResourceAliasChildrenMove 
                    : this.restFs.FsResourceChildrenMove;

                // inspect resource to check etags
                IServerScanNode sourceResourceInspectionNode = this.serverInspector.InspectResource(context, sourceResource);

                // check whether etags are equal
                if (!sourceMetaEtag.Equals(sourceResourceInspectionNode.Data.MetaEtag))
                {
                    throw new PreconditionFailedSyncException(context, "mapped");
                }

                // create move request
                ChildrenMoveCopyPostRestFsRequest moveRequest = this.restFsRequestCreation.CreateRequestForChildrenMoveCopy(new Uri(sourceResourceRequestUri), destinationParentResource.Id, false);

                // send move request
                requestControl.Post<Dictionary<string, StatusResponseEntry>>(moveRequest, this.abortForwarder.Token);
                Logger.Debug("---");
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                abortForwarder.ThrowExceptionIfAborted(context);
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// Copy resource if resource on server unchanged.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="sourceResource">The resource to work on.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on, if provided.</param>
        /// <param name="destinationParentResource">The destination parent dir resource.</param>
        public void CopyResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource)
        {
            Logger.Debug("+++");

            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                string sourceResourceRequestUri = this.restFs.FsResource.GetUriByResourceId(sourceResource.Id);
                // The endpoint choice follows the destination parent type, as it does for move.
                Communication.RestFs.Resources.IFsResource requestControl = destinationParentResource.Type == ResourceType.Aliascontainer 
                    ? this.restFs.FsResourceAliasChildrenCopy 
                    : this.restFs.FsResourceChildrenCopy;

                // inspect resource to check etags
                IServerScanNode sourceResourceInspectionNode = this.serverInspector.InspectResource(context, sourceResource);

                // check whether etags are equal
                if (!sourceMetaEtag.Equals(sourceResourceInspectionNode.Data.MetaEtag))
                {
                    throw new PreconditionFailedSyncException(context, "mapped");
                }

                // create copy request
                ChildrenMoveCopyPostRestFsRequest copyRequest = this.restFsRequestCreation.CreateRequestForChildrenMoveCopy(new Uri(sourceResourceRequestUri), destinationParentResource.Id, false);

                // send copy request
                requestControl.Post<Dictionary<string, StatusResponseEntry>>(copyRequest, this.abortForwarder.Token);
                Logger.Debug("---");
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                abortForwarder.ThrowExceptionIfAborted(context);
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// Rename resource if resource on server unchanged.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="sourceResource">The resource to work on.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on, if provided.</param>
        /// <param name="newName">The new resource name.</param>
        public void RenameResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string newName)
        {
            Logger.Debug("+++");
            // The rename carries the meta etag, so the server rejects it if the resource changed.
            this.RenameFileInternal(context, sourceResource, sourceMetaEtag, newName);
            Logger.Debug("---");
        }

        /// <summary>
        /// Create directory at server, if missing.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="parentResource">The parent resource.</param>
        /// <param name="newDirectoryName">The directory name.</param>
        public void CreateDirectoryIfMissing(IContext context, Resource parentResource, string newDirectoryName)
        {
            Logger.Debug("+++");

            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                // request to create dir with proposed name
                ChildrenPostRestFsRequest childrenPostRestFsRequest = this.restFsRequestCreation.CreateRequestForChildrenPost(newDirectoryName, ResourceType.Container, parentResource.Id, false, false);

                // determine response control property
                Communication.RestFs.Resources.IFsResource requestControl = parentResource.Type == ResourceType.Aliascontainer
                    ? this.restFs.FsResourceAliasChildren 
                    : this.restFs.FsResourceChildren;

                // try to send request
                Dictionary<string, UploadResponseEntry> responseEntity = requestControl.Post<Dictionary<string, UploadResponseEntry>>(childrenPostRestFsRequest, this.abortForwarder.Token).ContentData;

                // match response
                if (responseEntity[newDirectoryName].StatusCode == HttpStatusCode.OK)
                {
                    // directory already exists, new directory is not created
                    throw new PreconditionFailedSyncException(context, "The directory already exists");
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                abortForwarder.ThrowExceptionIfAborted(context);
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// Automatically rename a file at the server until a name is determined that is available & valid at the server.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="sourceResource">The resource whose file is to be renamed.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on, if provided.</param>
        /// <param name="oldFileName">The file name returned from the server as a failed target of some operation to solve.</param>
        /// <param name="namesToSkip">The names to skip.</param>
        /// <param name="maxFileNameLength">The max filename length to apply.</param>
        public void AutoRenameFileIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string oldFileName, ICollection<string> namesToSkip, int maxFileNameLength)
        {
            Logger.Debug("+++");

            // Candidate names are tried in the order the generator yields them. Names in
            // namesToSkip are never sent to the server.
            foreach (string proposedNewFileName in this.renameCandidateGenerator.GetCandidates(oldFileName, maxFileNameLength))
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                if (!namesToSkip.Contains(proposedNewFileName))
                {
                    try
                    {
                        // send request
                        this.RenameFileInternal(context, sourceResource, sourceMetaEtag, proposedNewFileName);

                        // success
                        Logger.Debug("---");
                        return;
                    }
                    catch (OperationRestartConflictException)
                    {
                        // continue trials
                    }
                }
            }

            Logger.Debug("---");
            // This is reached only when every candidate was skipped or ended in a conflict. The
            // session is stopped rather than the operation being retried.
            throw new SessionStopAutoRenameFailedException(context, "all candidates for file rename are exhausted");
        }

        /// <summary>
        /// Retrieve file from server into download area, if file on server unchanged.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="originalFileName">The original file name (for status msg).</param>
        /// <param name="sourceFileResource">The source file resource to work on.</param>
        /// <param name="sourceFileMetaEtag">The meta etag of the resource to work on.</param>
        /// <param name="sourceFileContentEtag">The content etag of the resource to work on.</param>
        public void DownloadFileToDownloadAreaIfSourceFileNotChanged(IContext context, string originalFileName, Resource sourceFileResource,
            string sourceFileMetaEtag, string sourceFileContentEtag)
        {
            Logger.Debug("+++");

            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                // inspect server file resource for download data
                IServerScanNode fileDownloadDataInspectionNode = this.serverInspector.InspectFileResourceForDownloadData(context, sourceFileResource);

                // check whether meta etags are equal
                if (!sourceFileMetaEtag.Equals(fileDownloadDataInspectionNode.Data.MetaEtag))
                {
                    throw new PreconditionFailedSyncException(context, "mapped");
                }

                // check whether content etags are equal
                if (!sourceFileContentEtag.Equals(fileDownloadDataInspectionNode.Data.ContentEtag))
                {
                    // The meta etag already matched, so a different content etag means the server
                    // data is inconsistent. That is treated as a protocol error that stops the
                    // session, not as a concurrent change.
                    throw new SessionStopServerProtocolException(context, "content etag / meta etag mismatch");
                }

                // get download area file item instance
                IDownloadFileItem downloadFileItem = this.downloadArea.GetFileItem(sourceFileContentEtag);

                // check whether it is already available
                if (downloadFileItem.HasData())
                {
                    // skip file download
                    Logger.Debug("file data is already contained in the download area.");
                    // Returning here skips the download entirely. The item already holds data for
                    // this content etag.
                    return;
                }
                else
                {
                    // perform download
                    Logger.Debug("starting file download ...");

                    // the temp path to download to
                    string downloadTempFilePath = downloadFileItem.GetTempDataPath();

                    // download file
                    this.fileHttpClient.DownloadFile(originalFileName, downloadTempFilePath, fileDownloadDataInspectionNode.Data.DownloadUri, this.abortForwarder.Token);
                    // The download is written to a temp path and only then promoted. An
                    // interrupted download therefore never shows up as data in the download area.
                    downloadFileItem.SetDataFromTempData();
                }

                Logger.Debug("---");
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                abortForwarder.ThrowExceptionIfAborted(context);
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// The upload file from transfer area if destination file missing.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="destinationParentDirResource">The destination parent dir resource.</param>
        /// <param name="originalFileName">The original file name (for status msg).</param>
        /// <param name="transferFileName">The transfer dir file name to work on.</param>
        /// <param name="fileName">The new file's name.</param>
        /// <param name="createdTime">The created time field.</param>
        /// <param name="lastModifiedTime">The last modified time field.</param>
        /// <returns>The upload result.</returns>
        /// <exception cref="SessionStopFileSizeLimitExceededException">Thrown when file is too big to upload.</exception>
        public UploadResult UploadFileFromTransferAreaIfDestinationFileMissing(
            IContext context,
            Resource destinationParentDirResource,
            string originalFileName,
            string transferFileName,
            string fileName,
            Utc createdTime,
            Utc lastModifiedTime)
        {
            Logger.Debug("+++");

            // This stays null unless the upload completes.
            UploadResult uploadResult = null;
            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                string transferFilePath = this.transferDir.GetTransferFilePath(transferFileName);

                // The size check runs before the file is created on the server, so an oversized
                // file never leaves an empty remote entry. The transfer dir is cleared before the
                // session stops.
                if (this.IsFileLargerThanLimit(transferFilePath))
                {
                    this.transferDir.CleanupTransferDir();
                    // The message text is only for the status. The real limit comes from
                    // SyncConstants.FileSizeLimit.
                    throw new SessionStopFileSizeLimitExceededException(context, "The file is too large, more than 2 GB in size");
                }

                // create file remotely
                var createFileResult = this.CreateFile(context, fileName, destinationParentDirResource);
                // The new file's id is taken from the Location header of the create response, not
                // from the response body.
                string destinationFileId =
                    UriHelper.ExtractIdFromResourceUri(createFileResult.Headers.Location);

                // perform upload
                uploadResult = this.fileHttpClient.UploadFile(
                    originalFileName, transferFilePath, createFileResult.Entity.UploadUri, this.abortForwarder.Token);

                // synchronize win32 props with server
                Resource destinationFileResource = new Resource(ResourceType.File, destinationFileId);
                // Win32 times are set only after the upload succeeds, so they are applied to the
                // uploaded content.
                this.UpdateFileWin32Properties(destinationFileResource, createdTime, lastModifiedTime);

                // cleanup
                this.transferDir.CleanupTransferDir();
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");

                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                // separate merge conflict condition thrown if file already exists
                CustomHttpClientException customHttpClientException = ex as CustomHttpClientException;
                // A conflict from creating or uploading the file means the destination name
                // already exists. It becomes a precondition failure and bypasses the general
                // mapper.
                if (customHttpClientException != null && customHttpClientException.StatusCode == HttpStatusCode.Conflict)
                {
                    throw new PreconditionFailedSyncException(context, "the file already exists", ex);
                }

                // throw mapped exception
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }

            Logger.Debug("---");
            return uploadResult;
        }

        /// <summary>
        /// Upload file from transfer area, if file on server unchanged.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="destinationFileResource">The destination file resource to work on to.</param>
        /// <param name="destinationFileMetaEtag">The destination file meta etag.</param>
        /// <param name="originalFileName">The original file name (for status msg).</param>
        /// <param name="transferFileName">The transfer dir file name to work on.</param>
        /// <param name="createdTime">The created time.</param>
        /// <param name="lastModifiedTime">LastModifiedTime.</param>
        /// <returns>The upload result.</returns>
        public UploadResult UploadFileFromTransferAreaIfDestinationFileNotChanged(
            IContext context, Resource destinationFileResource, string destinationFileMetaEtag, string originalFileName, string transferFileName,
            Utc createdTime,
            Utc lastModifiedTime)
        {
            Logger.Debug("+++");

            UploadResult uploadResult = null;

            try
            {
                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                // create overwrite request object
                Communication.RestFs.Resources.IFsResource requestControl = this.restFs.FsResource;
                // The meta etag goes into the overwrite request, so the server rejects the
                // overwrite if the file changed since it was scanned.
                RestFsRequest overwriteRequest = this.restFsRequestCreation.CreateRequestForResourceOverwrite(destinationFileResource.Id, true, destinationFileMetaEtag);

                // send overwrite request
                OverwriteResponse overwriteResponse = requestControl.Post<OverwriteResponse>(overwriteRequest, this.abortForwarder.Token).ContentData;

                // check response
                if (string.IsNullOrEmpty(overwriteResponse.UploadUri))
                {
                    // Without an upload uri there is nothing to upload to, so the session stops
                    // instead of retrying.
                    throw new SessionStopServerProtocolException(context, "error while retrieving upload uri");
                }

                string transferFilePath = this.transferDir.GetTransferFilePath(transferFileName);
                // In this path the size check runs after the overwrite request has returned an
                // upload uri.
                if (this.IsFileLargerThanLimit(transferFilePath))
                {
                    this.transferDir.CleanupTransferDir();
                    throw new SessionStopFileSizeLimitExceededException(context, "The file is too large, more than 2 GB in size");
                }

                // perform upload
                uploadResult = this.fileHttpClient.UploadFile(originalFileName, transferFilePath, overwriteResponse.UploadUri, this.abortForwarder.Token);

                // synchronize win32 props with server
                this.UpdateFileWin32Properties(destinationFileResource, createdTime, lastModifiedTime);

                // cleanup
                this.transferDir.CleanupTransferDir();
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");

                // check for abort
                this.abortForwarder.ThrowExceptionIfAborted(context);

                // throw mapped exception
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }

            Logger.Debug("---");
            return uploadResult;
        }

        /// <summary>
        /// Get user info container.
        /// </summary>
        /// <returns>The wrapped user info.</returns>
        public UserInfoWrapper GetUserInfo()
        {
            Logger.Debug("+++");

            UserInfoWrapper wrapper = null;
            try
            {
                RestFsRequest emptyGetRequest = this.restFsRequestCreation.CreateEmptyRequest();

                // determine user info
                wrapper = this.restFs.FsUserInfo.Get<UserInfoWrapper>(emptyGetRequest, this.abortForwarder.Token).ContentData;
            }
            catch (Exception ex)
            {
                Logger.Debug("--- Exception occurred ");
                // No operation context exists here, so the mapper gets null.
                this.abortForwarder.ThrowExceptionIfAborted();
                this.serverExceptionMapper.ThrowMappedSyncingException(ex, null);
            }

            Logger.Debug("---");
            return wrapper;
        }

        /// <summary>
        /// update file win32 properties at server.
        /// </summary>
        /// <param name="destinationFileResource">The destination file resource.</param>
        /// <param name="createdTime">The created time.</param>
        /// <param name="lastModifiedTime">The last modified time.</param>
        public void UpdateFileWin32Properties(Resource destinationFileResource, Utc createdTime, Utc lastModifiedTime)
        {
            Logger.Debug("+++");

            // use unix time format, correct potential negative value (occurs at time 1970-01-01)
            long createdTimeMilliseconds = createdTime.ToUnixTimeMilliSeconds();
            // Times before the Unix epoch give negative milliseconds and are sent as 0. For
            // example, -1000 ms becomes 0.
            if (createdTimeMilliseconds < 0)
            {
                Logger.Debug("negative createdTimeMilliseconds, converted to 0");
                createdTimeMilliseconds = 0;
            }

            long lastModifiedTimeMilliseconds = lastModifiedTime.ToUnixTimeMilliSeconds();
            if (lastModifiedTimeMilliseconds < 0)
            {
                Logger.Debug("negative lastModifiedTimeMilliseconds, converted to 0");
                lastModifiedTimeMilliseconds = 0;
            }

            // Both times are sent as Unix milliseconds, never negative.
            RestFsRequest resourceRequest = this.restFsRequestCreation.CreateRequestForFileProperties(destinationFileResource, null, createdTimeMilliseconds, lastModifiedTimeMilliseconds);
            this.restFs.FsResource.Patch<Dictionary<string, StatusResponseEntry>>(resourceRequest, this.abortForwarder.Token);
            Logger.Debug("---");
        }

        /// <summary>
        /// Method containing part of the single file rename behavior.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceResource">The resource to rename.</param>
        /// <param name="sourceMetaEtag">The meta etag of the resource to work on.</param>
        /// <param name="newName">The new name.</param>
        private void RenameFileInternal(IContext context, Resource sourceResource, string sourceMetaEtag, string newName)
        {
            Logger.Debug("+++");

            try
            {
                // create file rename request
                RestFsRequest fileItemRenameRequest = this.restFsRequestCreation.CreateRequestForResourceRename(sourceResource.Id, newName, true, sourceMetaEtag);

                // send file rename request
                this.restFs.FsResource.Patch<Dictionary<string, StatusResponseEntry>>(fileItemRenameRequest, this.abortForwarder.Token);
                Logger.Debug("---");
            }
            catch (Exception ex)
            {
                // The rename has no abort check of its own here. Callers see the mapped exception,
                // and AutoRenameFileIfNotChanged relies on name conflicts arriving as
                // OperationRestartConflictException.
                serverExceptionMapper.ThrowMappedSyncingException(ex, context);
            }
        }

        /// <summary>
        /// create a file on the server based on the upload file name as suggested by client.
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="fileName">The new file name.</param>
        /// <param name="destinationParentResource">The destination parent dir resource.</param>
        /// <returns>the file object, which is offering the upload path.</returns>
        private UploadResponseEntry CreateFile(IContext context, string fileName, Resource destinationParentResource)
        {
            Logger.Debug("+++");

            // check for abort
            this.abortForwarder.ThrowExceptionIfAborted(context);

            // create post request
            ChildrenPostRestFsRequest childrenPostRestFsRequest = this.restFsRequestCreation.CreateRequestForChildrenPost(fileName, ResourceType.File, destinationParentResource.Id, true, false);

            // determine response control property
            Communication.RestFs.Resources.IFsResource requestControl = destinationParentResource.Type == ResourceType.Aliascontainer
                ? this.restFs.FsResourceAliasChildren 
                : this.restFs.FsResourceChildren;

            // send request to create file item
            UploadResponseEntry createdResource = requestControl.Post<Dictionary<string, UploadResponseEntry>>(childrenPostRestFsRequest, this.abortForwarder.Token).ContentData[fileName];

            Logger.Debug("---");
            return createdResource;
        }

        /// <summary>
        /// Checks whether the file reaches the sync file size limit.
        /// The limit value is taken from the sync constants.
        /// </summary>
        /// <param name="filePath">file path.</param>
        /// <returns>true if the file size is at or above the limit.</returns>
        private bool IsFileLargerThanLimit(string filePath)
        {
            // FileInfo.Length throws if the transfer file is missing, and callers map that
            // exception.
            var fileInfo = new FileInfo(filePath);
            var syncConstants = new SyncConstants();
            // The comparison is at or above the limit, so a file of exactly FileSizeLimit bytes is
            // rejected as well.
            return fileInfo.Length >= syncConstants.FileSizeLimit;
        }
    }
}
