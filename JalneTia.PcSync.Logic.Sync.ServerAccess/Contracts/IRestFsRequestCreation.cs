namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;
    using System.Diagnostics.Contracts;

    using JalneTia.Communication.RestFs.Request;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    /// <summary>
    /// Builds the RestFs requests used for server access. Every method is marked Pure, which
    /// declares that building a request changes no visible state, so callers may create requests
    /// freely and discard them.
    /// </summary>
    public interface IRestFsRequestCreation
    {
        #region CreateEmptyRequest

        /// <summary>
        /// Returns a request with no resource-specific data set.
        /// </summary>
        [Pure]
        RestFsRequest CreateEmptyRequest();

        #endregion

        #region CreateRequestForBlobGet

        #region Create Request

        /// <summary>
        /// Creates the request for child. (blob operations: inspect & run)
        /// </summary>
        /// <param name="blobId">The blob id.</param>
        /// <param name="downloadUri">The download URI. In WebFs used as host for servers</param>
        [Pure]
        RestFsDataRequest CreateRequestForBlobGet([NotNull] string blobId, [NotNull] string downloadUri);

        #endregion

        #endregion

        #region CreateRequestForChildrenMoveCopy

        #region Create Request

        /// <summary>
        /// Creates the request for child. (children operations: inspect & run)
        /// </summary>
        /// <param name="sourceResourceUri">The source resource URI.</param>
        /// <param name="destinationResourceId">The parent resource id.</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="sourceResourceMetaEtag">The source resource meta etag.</param>
        [Pure]
        ChildrenMoveCopyPostRestFsRequest CreateRequestForChildrenMoveCopy(
            [NotNull] Uri sourceResourceUri, 
            [NotNull] string destinationResourceId,
            bool addIfMatch = false,
            string sourceResourceMetaEtag = null);

        #endregion

        #endregion

        #region ChildrenPost

        #region Create Request

        /// <summary>
        /// Creates the request for child. (children operations: inspect & run)
        /// </summary>
        /// <param name="newName">The newName.</param>
        /// <param name="newResourceType">The new resource type.</param>
        /// <param name="parentResourceId">The parent resource id.</param>
        /// <param name="forceOverwrite">if set to <c>true</c> [force overwrite].</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="parentMetaEtag">The parent meta etag.</param>
        [Pure]
        ChildrenPostRestFsRequest CreateRequestForChildrenPost(
            [NotNull] string newName,
            ResourceType newResourceType,
            [NotNull] string parentResourceId,
            bool forceOverwrite = false,
            bool addIfMatch = false,
            string parentMetaEtag = null);

        #endregion

        #endregion

        #region DeleteFromTrash

        #region Create requests

        /// <summary>
        /// Creates the request for resource delete from trash. (resource operations: delete (from trash))
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="resourceMetaETag">The resource meta e tag.</param>
        [Pure]
        RestFsRequest CreateRequestForResourceDeleteFromTrash(
            [NotNull] string resourceId,
            bool addIfMatch,
            string resourceMetaETag);

        #endregion

        #endregion

        #region CreateRequestForResourceGet

        #region Create Request

        /// <summary>
        /// Creates the request for resource get. (resource operations: get (=download meta))
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="resourceMetaETag">The resource meta e tag.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="numResources">The num resources.</param>
        /// <param name="win32Option">if set to <c>true</c> [win32 option].</param>
        /// <param name="download">if set to <c>true</c> [download].</param>
        [Pure]
        RestFsRequest CreateRequestForResourceGet(
            [NotNull] string resourceId,
            bool addIfMatch,
            string resourceMetaETag,
            int offset,
            int numResources,
            bool win32Option = true,
            bool download = false);

        #endregion

        #endregion

        #region CreateRequestForResourceRename

        #region Create Request

        /// <summary>
        /// Creates the request for resource rename. (resource operations: rename)
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="newName">The newName.</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="resourceMetaETag">The resource meta e tag.</param>
        [Pure]
        RestFsRequest CreateRequestForResourceRename(
            [NotNull] string resourceId,
            [NotNull] string newName,
            bool addIfMatch,
            string resourceMetaETag);

        #endregion

        #endregion

        #region CreateRequestForResourceOverwrite

        #region Create Request

        /// <summary>
        /// Creates the request for resource overwrite. (resource operaions: delete & inspect && run)
        /// </summary>
        /// <param name="resourceId">The resource id.</param>
        /// <param name="addIfMatch">if set to <c>true</c> [add if match].</param>
        /// <param name="resourceMetaETag">The resource meta e tag.</param>
        [Pure]
        RestFsRequest CreateRequestForResourceOverwrite(
            [NotNull] string resourceId,
            bool addIfMatch,
            string resourceMetaETag);

        #endregion

        #endregion

        #region CreateRequestForCreateUser

        /// <summary>
        /// Takes no arguments, so any data the request needs must come from the implementation's
        /// own state.
        /// </summary>
        [Pure]
        RestFsRequest CreateRequestForCreateUser();

        #endregion

        #region Create request for file properties

        #region Create Request

        /// <summary>
        /// Creates the request.
        /// </summary>
        /// <param name="sourceResource">The source resource.</param>
        /// <param name="sourceMetaEtag">The source meta etag.</param>
        /// <param name="creationTimeMiliseconds">The creation time miliseconds.</param>
        /// <param name="modificationTimeMiliseconds">The modification time miliseconds.</param>
        /// <returns>Returns a restfs request.</returns>
        [Pure]
        RestFsRequest CreateRequestForFileProperties(
            [NotNull] Resource sourceResource,
            string sourceMetaEtag,
            long creationTimeMiliseconds,
            long modificationTimeMiliseconds);

        #endregion

        #endregion

        #region CreateRequestForResourceShare

        #region Create Request

        /// <summary>
        /// Used by ShareOperations to create a share. The name is either taken from an existing
        /// share of the folder or given by the caller, and the guest address is the configured one.
        /// All three arguments are marked NotNull. ShareOperations can pass an empty name when the
        /// share lookup fails with an error other than NotFound.
        /// </summary>
        [Pure]
        SharePostRestFsRequest CreateRequestForResourceShare(
            [NotNull] string resourceId,
            [NotNull] string shareName,
            [NotNull] string guestEMail);

        #endregion

        #endregion
    }
}
