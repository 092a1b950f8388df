/*
 * Contract for changing resources on the server: trash, move, copy, rename, directory creation,
 * auto-rename, download and upload. Most methods take an IContext and the source resource's meta
 * ETag string, and download also takes a content ETag. Only the two upload methods return a value,
 * an UploadResult whose constructor rejects an empty ContentEtag.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System.Collections.Generic;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    /// <summary>
    /// UpdateFileWin32Properties is the only member without an IContext, and
    /// CreateDirectoryIfMissing takes no ETag. AutoRenameFileIfNotChanged also takes the old name,
    /// names to skip and a maximum name length. One upload targets a parent directory plus a new
    /// file name, the other an existing file with its meta ETag. Both uploads carry creation and
    /// modification times as Utc.
    /// </summary>
    public interface IServerOperations
    {
        //--------------------------------------------------------------
        void MoveResourceToTrashIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag);

        //--------------------------------------------------------------
        void MoveResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource);

        //--------------------------------------------------------------
        void CopyResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, Resource destinationParentResource);

        //--------------------------------------------------------------
        void RenameResourceIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string newName);

        //--------------------------------------------------------------
        void CreateDirectoryIfMissing(IContext context, Resource parentResource, string newDirectoryName);

        //--------------------------------------------------------------
        void AutoRenameFileIfNotChanged(IContext context, Resource sourceResource, string sourceMetaEtag, string oldFileName, ICollection<string> namesToSkip, int maxFileNameLength);

        //--------------------------------------------------------------
        void DownloadFileToDownloadAreaIfSourceFileNotChanged(IContext context, string originalFileName, Resource sourceFileResource, string sourceFileMetaEtag, string sourceFileContentEtag);

        //--------------------------------------------------------------
        UploadResult UploadFileFromTransferAreaIfDestinationFileMissing(IContext context, Resource destinationParentDirResource, string originalFileName, string transferFileName, string fileName, Utc createdTime, Utc lastModifiedTime);

        //--------------------------------------------------------------
        UploadResult UploadFileFromTransferAreaIfDestinationFileNotChanged(IContext context, Resource destinationFileResource, string destinationFileMetaEtag, string originalFileName, string transferFileName, Utc createdTime, Utc lastModifiedTime);

        //--------------------------------------------------------------
        void UpdateFileWin32Properties(Resource destinationFileResource, Utc createdTime, Utc lastModifiedTime);
    }
}
