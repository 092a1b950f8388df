/*
 * Reads a resource and its children from the RestFs server and turns the returned data into a tree
 * of server scan nodes. Each read builds its request through IRestFsRequestCreation and sends it
 * through IRestFs, and the abort forwarder is checked before each request and during the work.
 * Children are fetched in pages of 1000, and the listing restarts from offset zero when the
 * container's meta etag changes between pages, so the returned children all belong to one etag.
 * Any failure is first checked for abort and then handed to IServerExceptionMapper, which always
 * throws, so a node is returned only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using JalneTia.Communication.RestFs;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.Representations;
using JalneTia.Communication.RestFs.Request;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.OperationRestart;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    public class ServerInspector : IServerInspector
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IRestFs restFs;
        private readonly IServerExceptionMapper serverExceptionMapper;
        private readonly IAbortForwarder abortForwarder;
        private readonly IRestFsRequestCreation restFsRequestCreation;

        /// <summary>
        /// All four dependencies are required; a null one throws ArgumentNullException.
        /// </summary>
        public ServerInspector(IRestFs restFs, IServerExceptionMapper serverExceptionMapper, IAbortForwarder abortForwarder,
            IRestFsRequestCreation restFsRequestCreation)
        {
            if (restFs == null) throw new ArgumentNullException("restFs");
            if (serverExceptionMapper == null) throw new ArgumentNullException("serverExceptionMapper");
            if (abortForwarder == null) throw new ArgumentNullException("abortForwarder");
            if (restFsRequestCreation == null) throw new ArgumentNullException("restFsRequestCreation");
            this.restFs = restFs;
            this.serverExceptionMapper = serverExceptionMapper;
            this.abortForwarder = abortForwarder;
            this.restFsRequestCreation = restFsRequestCreation;
        }

        /// <summary>
        /// Reads without an etag condition, so the server returns the full data.
        /// </summary>
        public IServerScanNode InspectResource(IContext context, Resource resource)
        {
            return this.InspectResourceInternal(context, resource, string.Empty);
        }

        /// <summary>
        /// Sends the etag as If-None-Match; an empty etag throws here, and an unchanged resource
        /// surfaces from the mapper as NotModifiedSyncException.
        /// </summary>
        public IServerScanNode InspectResource(IContext context, Resource resource, string resourceMetaETag)
        {
            if (string.IsNullOrEmpty(resourceMetaETag))
            {
                throw new ArgumentNullException("resourceMetaETag");
            }
            return this.InspectResourceInternal(context, resource, resourceMetaETag);
        }

        /// <summary>
        /// Reads a single file with the download and win32props options, so the node can carry
        /// download and thumbnail URIs; children are not paged. A resource that is not a File
        /// throws InvalidOperationException.
        /// </summary>
        public IServerScanNode InspectFileResourceForDownloadData(IContext context, Resource resource)
        {
            Logger.Debug("+++");
            if (resource.Type != ResourceType.File)
            {
                throw new InvalidOperationException("a file is required for this function");
            }

            this.abortForwarder.ThrowExceptionIfAborted(context);

            IServerScanNode serverScanNode = null;

            try
            {
                var restFsRequest = this.restFsRequestCreation.CreateRequestForResourceGet(resource.Id, addIfMatch: false, resourceMetaETag: string.Empty, offset: 0, numResources: 1000, win32Option: true, download: true);
                ResourceDataWrapper contentData = this.restFs.FsResource.Get<ResourceDataWrapper>(restFsRequest, abortForwarder.Token).ContentData;
                ResourceData uiFs = contentData.UiFs;
                ResourceDownload uiLink = contentData.UiLink;
                ResourceDataWin32 uiWin32 = contentData.UiWin32;

                serverScanNode = CreateNode(uiFs, uiLink, uiWin32);
            }
            catch (Exception e)
            {
                Logger.Debug("--- Exception occurred ");

                // Abort is checked before mapping, so a failure caused by cancellation surfaces as
                // an abort rather than as a mapped server error.
                this.abortForwarder.ThrowExceptionIfAborted(context);
                this.serverExceptionMapper.ThrowMappedSyncingException(e, context);
            }

            return serverScanNode;
        }

        /// <summary>
        /// Builds one node from a resource's fs, link and Win32 parts. Times come from the Win32
        /// Unix milliseconds and the id is extracted from the resource URI. The Win32 part is read
        /// unconditionally, while a null link part only leaves the download and thumbnail URIs
        /// unset.
        /// </summary>
        private static IServerScanNode CreateNode(ResourceData resourceData, ResourceDownload resourceDownload, ResourceDataWin32 resourceDataWin32)
        {
            IServerScanData serverScanData = new ServerScanData();

            serverScanData = serverScanData.SetName(resourceData.Name);
            serverScanData = serverScanData.SetMetaEtag(resourceData.MetaEtag);
            serverScanData = serverScanData.SetResourceType(resourceData.ResourceType);
            serverScanData = serverScanData.SetResourceId(UriHelper.ExtractIdFromResourceUri(resourceData.ResourceUri));
            serverScanData = serverScanData.SetContentEtag(resourceData.ContentETag);
            serverScanData = serverScanData.SetCreatedTime(Utc.FromUnixTimeMilliSeconds(resourceDataWin32.CreationMillis));
            serverScanData = serverScanData.SetLastModifiedTime(Utc.FromUnixTimeMilliSeconds(resourceDataWin32.ModificationMillis));
            serverScanData = serverScanData.SetSize(resourceData.Size);
            
            if (resourceDownload != null)
            {
                serverScanData = serverScanData.SetDownloadUri(resourceDownload.DownloadUri);
                serverScanData = serverScanData.SetThumbnailUri(resourceDownload.ThumbnailUri);
            }

            return new ServerScanNode(serverScanData);
        }

        private IServerScanNode InspectResourceInternal(IContext context, Resource resource, string resourceMetaETag)
        {
            // Alias containers are read through the alias endpoint; every other type uses the
            // plain resource endpoint.
            var restFsUsed = (resource.Type == ResourceType.Aliascontainer) ? this.restFs.FsResourceAlias : this.restFs.FsResource;

            IServerScanNode serverScanNode = null;
            bool addIfMatch = !string.IsNullOrEmpty(resourceMetaETag);
            int numItems = 0;

            try
            {
                while (true)
                {
                    abortForwarder.ThrowExceptionIfAborted(context);

                    // numItems is the offset of the next page, and every page repeats the same
                    // etag condition.
                    var restFsRequest = this.restFsRequestCreation.CreateRequestForResourceGet(resource.Id, addIfMatch, resourceMetaETag, offset: numItems, numResources: 1000);
                    ResourceDataWrapper contentData = restFsUsed.Get<ResourceDataWrapper>(restFsRequest, abortForwarder.Token).ContentData;
                    ResourceData uiFs = contentData.UiFs;
                    ResourceDownload uiLink = contentData.UiLink;
                    ResourceDataWin32 uiWin32 = contentData.UiWin32;

                    // The first page creates the node; later pages only check that the meta etag
                    // still matches the one from the first page.
                    if (serverScanNode == null)
                    {
                        serverScanNode = CreateNode(uiFs, uiLink, uiWin32);
                        
                    }
                    else if (!serverScanNode.Data.MetaEtag.Equals(uiFs.MetaEtag))
                    {
                        // if metaEtag differs, a new node is created and offsets starts with zero again
                        serverScanNode = null;
                        numItems = 0;
                        continue;
                    }

                    // fix the infamous null value children :(
                    if (uiFs.Children == null)
                    {
                        // A null Children list ends the read and returns the node with whatever
                        // children it already has.
                        break;
                    }

                    var nodeCollection = new List<IServerScanNode>();
                    foreach (ResourceDataWrapper child in uiFs.Children)
                    {
                        abortForwarder.ThrowExceptionIfAborted(context);

                        ResourceData childResourceData = child.UiFs;
                        ResourceDownload childResourceDownload = child.UiLink;
                        ResourceDataWin32 childResourceDataWin32 = child.UiWin32;

                        IServerScanNode childNode = CreateNode(childResourceData, childResourceDownload, childResourceDataWin32);
                        nodeCollection.Add(childNode);
                    }

                    // Each page's children are added to the node, and the returned node is
                    // assigned back.
                    serverScanNode = serverScanNode.AddChildNodeCollection(nodeCollection);

                    // A short page marks the end of the list. With 2500 children, the reads are at
                    // offsets 0, 1000 and 2000, and the 500 returned last stop the loop. With
                    // exactly 1000 children, a further read at offset 1000 is needed to get fewer
                    // than 1000.
                    if (uiFs.Children.Count < 1000)
                    {
                        break;
                    }

                    numItems += 1000;
                }
            }
            catch (Exception e)
            {
                Logger.Debug("--- Exception occurred ");

                // Same order as in InspectFileResourceForDownloadData: abort first, then the
                // mapper, which always throws.
                this.abortForwarder.ThrowExceptionIfAborted(context);
                this.serverExceptionMapper.ThrowMappedSyncingException(e, context);
            }

            Logger.Debug("---");
            return serverScanNode;
        }
    }
}
