namespace JalneTia.PcSync.Logic.Sync.ClientAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Node;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
    using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;

    /// <summary>
    /// Provides services to inspect a file system. The checksum computation can take some time.
    /// </summary>
    public class ClientInspector : IClientInspector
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
        /// The computer for the cDash which requires a file as parameter.
        /// </summary>
        private readonly IFileCdashComputer fileCdashComputer;

        /// <summary>
        /// The root path of the file system.
        /// </summary>
        private readonly string rootPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInspector" /> class.
        /// </summary>
        /// <param name="abortForwarder">An abort forwarder instance.</param>
        /// <param name="fileCdashComputer">The computer for the cDash which requires a file as parameter.</param>
        /// <param name="rootPath">The root path of the file system.</param>
        /// <exception cref="ArgumentNullException">abortForwarder</exception>
        public ClientInspector(IAbortForwarder abortForwarder, IFileCdashComputer fileCdashComputer, string rootPath)
        {
            // Equals(x, null) is used for the null checks so that an overloaded == on an
            // implementation cannot change the result. rootPath is not checked here, but
            // Path.GetFullPath below throws ArgumentNullException on null.
            if (Equals(abortForwarder, null))
            {
                throw new ArgumentNullException("abortForwarder");
            }

            if (Equals(fileCdashComputer, null))
            {
                throw new ArgumentNullException("fileCdashComputer");
            }

            this.abortForwarder = abortForwarder;
            this.fileCdashComputer = fileCdashComputer;
            // The root is made absolute once, so every native path below is built by plain
            // concatenation. For example, root "C:\sync" and a node path rendering as "\a\b.txt"
            // give "C:\sync\a\b.txt".
            this.rootPath = Path.GetFullPath(rootPath);

            Logger.Debug("root path: " + this.rootPath);
        }

        /// <summary>
        /// Inspects a directory (non-recursively).
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="path">The path to inspect.</param>
        /// <returns>Returns an inspected node including its direct children.</returns>
        public IClientScanNode InspectDirectory(IContext context, NodePath path)
        {
            // Checking before any disk access lets a pending abort surface as the abort exception
            // and not as a file system error.
            this.abortForwarder.ThrowExceptionIfAborted(context);

            try
            {
                var dirInfo = new DirectoryInfo(this.GetNativePath(path));
                var dirData = this.FillDirData(dirInfo);
                // Only the directory itself counts as inspected. Its children are marked undefined
                // below, because listing a folder does not read their content.
                dirData = dirData.SetToInspected();

                var childNodes = new List<IClientScanNode>();

                // GetFileSystemInfos is a single, non-recursive listing, so subfolders appear as
                // children without their own children. An empty folder yields a node with an empty
                // child collection.
                foreach (FileSystemInfo fileSystemInfo in dirInfo.GetFileSystemInfos())
                {
                    IClientScanData fillData;

                    if (fileSystemInfo is DirectoryInfo)
                    {
                        fillData = this.FillDirData(fileSystemInfo as DirectoryInfo);
                    }
                    else
                    {
                        // Anything that is not a DirectoryInfo is taken as a FileInfo. Children
                        // get no cdash here, only size and times.
                        fillData = this.FillFileData(fileSystemInfo as FileInfo);
                    }

                    fillData = fillData.SetToUndefined();

                    var node = new ClientScanNode(fillData);

                    childNodes.Add(node);
                }

                return ((INode<IClientScanNode>)new ClientScanNode(dirData)).AddChildNodeCollection(childNodes);
            }
            catch (Exception ex)
            {
                // An abort that happens during the listing often shows up as an IO error. Checking
                // the abort first makes the caller see the cancellation and not that error.
                this.abortForwarder.ThrowExceptionIfAborted(context);

                Logger.Debug("failed to inspect; path: {0}", path);
                Logger.Debug("exception: {ex}", ex);

                throw;
            }
        }

        /// <summary>
        /// Inspects a file.
        /// </summary>
        /// <param name="context">The context this operation belongs to (for logging).</param>
        /// <param name="path">The path to inspect.</param>
        /// <returns>Returns an inspected node including cdash.</returns>
        /// <exception cref="SessionStop.SessionStopCanceledException">canceled exception if aborted</exception>
        public IClientScanNode InspectFile(IContext context, NodePath path)
        {
            // Cancellation is mostly handled in FileCdashComputer. Nevertheless, do an extra
            // cancellation check here for immediate cancellation request if FileCdashComputer is still busy.
            this.abortForwarder.ThrowExceptionIfAborted(context);

            try
            {
                var nativePath = this.GetNativePath(path);

                var fileInfo = new FileInfo(nativePath);
                // The cdash reads the whole file and honours the abort token. Size and times come
                // from fileInfo, so they can differ from the content hashed if the file changes in
                // between.
                var cdash = this.fileCdashComputer.ComputeCdash(nativePath, this.abortForwarder.Token).Cdash64;

                return new ClientScanNode(this.FillFileData(fileInfo).SetCdash64(cdash).SetToInspected());
            }
            catch (Exception ex)
            {
                this.abortForwarder.ThrowExceptionIfAborted(context);

                Logger.Debug("failed to inspect; path: {0}", path);
                Logger.Debug("exception: {ex}", ex);

                throw;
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
            // Plain concatenation. It relies on ToNativeString producing a leading separator, and
            // on rootPath carrying no trailing one.
            return this.rootPath + path.ToNativeString();
        }

        /// <summary>
        /// Fills the node with common data.
        /// </summary>
        /// <param name="fileSystemInfo">The file system information.</param>
        /// <returns>Returns the filled node data.</returns>
        private IClientScanData FillCommonData(FileSystemInfo fileSystemInfo)
        {
            // Local nodes always get an empty etag. Times are taken in UTC so they compare
            // independently of the machine's time zone.
            return ((IClientScanData)new ClientScanData())
                .SetName(fileSystemInfo.Name)
                .SetEtag(string.Empty)
                .SetCreatedTime(new Utc(fileSystemInfo.CreationTimeUtc))
                .SetLastModifiedTime(new Utc(fileSystemInfo.LastWriteTimeUtc));
        }

        /// <summary>
        /// Fills the node with dir data.
        /// </summary>
        /// <param name="dirInfo">The dir information.</param>
        /// <returns>Returns the filled node data.</returns>
        private IClientScanData FillDirData(DirectoryInfo dirInfo)
        {
            // Directories always carry size 0 and an empty cdash, so these two fields never signal
            // a change on a folder.
            return this.FillCommonData(dirInfo).SetIsDir(true).SetSize(0).SetCdash64(string.Empty);
        }

        /// <summary>
        /// Fills the node with file data.
        /// </summary>
        /// <param name="fileInfo">The file information.</param>
        /// <returns>Returns the filled node data.</returns>
        private IClientScanData FillFileData(FileInfo fileInfo)
        {
            // The cdash is left empty here. Only InspectFile fills it, after hashing.
            return this.FillCommonData(fileInfo).SetIsDir(false).SetSize(fileInfo.Length).SetCdash64(string.Empty);
        }
    }
}
