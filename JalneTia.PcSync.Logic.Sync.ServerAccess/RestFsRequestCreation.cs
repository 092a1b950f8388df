/*
 * Builds the request objects sent to the RestFs server for creating children, moving or copying,
 * reading, renaming, overwriting, deleting from trash, setting Win32 times, sharing, downloading
 * blobs and creating a user. Where a builder checks an id or URI, a null or empty value throws
 * ArgumentNullException before anything is built. An optional meta etag is wrapped in double
 * quotes and set as If-Match, except for resource reads, which put it into If-None-Match. Bodies
 * for child creation, move/copy and sharing are the ResourceList serialized by the injected JSON
 * service, while rename and Win32 property updates assemble their JSON text by hand.
 */
using System;
using System.Linq;
using System.Text;
using NLog;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts.Json;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    public class RestFsRequestCreation : IRestFsRequestCreation
    {
        private readonly IJsonService jsonService;
        private readonly IResourcePathValidator resourcerPathValidator;

        public RestFsRequestCreation(IJsonService jsonService, IResourcePathValidator resourcePathValidator)
        {
            this.jsonService = jsonService;
            this.resourcerPathValidator = resourcePathValidator;
        }

        /// <summary>
        /// Creates one child named newName under parentResourceId. The name goes through the path
        /// validator first, so a Container name such as "a/b" throws ArgumentException and no
        /// request is built.
        /// </summary>
        public ChildrenPostRestFsRequest CreateRequestForChildrenPost(string newName, ResourceType newResourceType, string parentResourceId, bool forceOverwrite = false, bool addIfMatch = false, string parentMetaEtag = null)
        {
            if (string.IsNullOrEmpty(parentResourceId))
            {
                throw new ArgumentNullException("parentResourceId");
            }

            if (!resourcerPathValidator.Validate(newName, newResourceType))
            {
                throw new ArgumentException();
            }

            // ResourceType is sent as the lowercased enum name, for example Container becomes
            // "container".
            var serverData = new ResourceDataForPost
            {
                Path = newName, 
                ResourceType=newResourceType.ToString().ToLower(),
                ForceOverwrite = forceOverwrite
            };

            var request = new ChildrenPostRestFsRequest { ResourceId = parentResourceId };
            request.ResourceList.Add(serverData);

            // The header is added only when the flag is set and an etag is given; either one alone
            // leaves the request unconditional. An etag abc is sent as "abc", quotes included.
            if (addIfMatch && !string.IsNullOrEmpty(parentMetaEtag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", parentMetaEtag);
            }

            // The body is serialized after ResourceList is filled, so it contains the single entry
            // added above.
            request.Body = jsonService.CreateJson(request.ResourceList, indent: false, ignoreNullValue: false);

            return request;
        }

        /// <summary>
        /// Move or copy is expressed as a POST to the destination whose list holds the source URI
        /// as text; the optional If-Match guards the source's meta etag.
        /// </summary>
        public ChildrenMoveCopyPostRestFsRequest CreateRequestForChildrenMoveCopy(Uri sourceResourceUri, string destinationResourceId, bool addIfMatch = false, string sourceResourceMetaEtag = null)
        {
            if (sourceResourceUri == null)
            {
                throw new ArgumentNullException("sourceResourceUri");
            }

            if (string.IsNullOrEmpty(destinationResourceId))
            {
                throw new ArgumentNullException("destinationResourceId");
            }
            
            var request = new ChildrenMoveCopyPostRestFsRequest { ResourceId = destinationResourceId };
            request.ResourceList.Add(sourceResourceUri.ToString());

            if (addIfMatch && !string.IsNullOrEmpty(sourceResourceMetaEtag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", sourceResourceMetaEtag);
            }

            request.Body = jsonService.CreateJson(request.ResourceList, indent: false, ignoreNullValue: false);

            return request;
        }

        /// <summary>
        /// Only the id and the optional If-Match are set; the request has no body or query
        /// parameters.
        /// </summary>
        public RestFsRequest CreateRequestForResourceDeleteFromTrash(string resourceId, bool addIfMatch, string resourceMetaETag)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentNullException("resourceId");
            }

            var request = new RestFsRequest { ResourceId = resourceId };
            if (addIfMatch && !string.IsNullOrEmpty(resourceMetaETag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", resourceMetaETag);
            }

            return request;
        }

        /// <summary>
        /// Builds a paged read: offset and numResources become query parameters, so offset 2000 and
        /// 1000 give "offset=2000" and "length=1000". The download and win32props options are
        /// appended after them, in that order.
        /// </summary>
        public RestFsRequest CreateRequestForResourceGet(string resourceId, bool addIfMatch, string resourceMetaETag, int offset, int numResources, bool win32Option = true, bool download = false)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentNullException("resourceId");
            }

            var offsetOption = string.Format("offset={0}", offset);
            var lengthOption = string.Format("length={0}", numResources);

            var request = new RestFsRequest
            {
                ResourceId = resourceId,
                QueryParameters = new[] { offsetOption, lengthOption },
            };

            if (download)
            {
                // Concat returns a new sequence rather than changing the array, so its result must
                // be assigned back to QueryParameters.
                request.QueryParameters = request.QueryParameters.Concat(new[] { "option=download" });
            }

            if (win32Option)
            {
                request.QueryParameters = request.QueryParameters.Concat(new[] { "option=win32props" });
            }

            // Here the etag goes into If-None-Match, so a read of an unchanged resource is
            // answered with Not Modified, which ServerExceptionMapper turns into
            // NotModifiedSyncException.
            if (addIfMatch && !string.IsNullOrEmpty(resourceMetaETag))
            {
                request.IfNoneMatchHeader = string.Format("\"{0}\"", resourceMetaETag);
            }

            return request;
        }

        /// <summary>
        /// Both the blob id and the download URI must be non-empty; no headers are set.
        /// </summary>
        public RestFsDataRequest CreateRequestForBlobGet(string blobId, string downloadUri)
        {
            if (string.IsNullOrEmpty(blobId))
            {
                throw new ArgumentNullException("blobId");
            }

            if (string.IsNullOrEmpty(downloadUri))
            {
                throw new ArgumentNullException("downloadUri");
            }

            return new RestFsDataRequest
            {
                BlobId = blobId,
                DownloadUri = downloadUri
            };
        }

        public RestFsRequest CreateRequestForResourceRename(string resourceId, string newName, bool addIfMatch, string resourceMetaETag)
        {
            var request = new RestFsRequest { ResourceId = resourceId };
            // Doubled braces in the format string become single braces, and the name is escaped
            // first, so a name a"b yields {"update":{"ui:fs": {"name": "a\"b"}}}.
            request.Body = string.Format("{{\"update\":{{\"ui:fs\": {{\"name\": \"{0}\"}}}}}}", EscapeJsonString(newName));
            if (addIfMatch && !string.IsNullOrEmpty(resourceMetaETag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", resourceMetaETag);
            }

            return request;
        }

        private static string EscapeJsonString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    default:
                        if (c < ' ')
                        {
                            builder.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// An overwrite request carries no body here; only the target id and the optional If-Match
        /// are set.
        /// </summary>
        public RestFsRequest CreateRequestForResourceOverwrite(string resourceId, bool addIfMatch, string resourceMetaETag)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentNullException("resourceId");
            }

            var request = new RestFsRequest { ResourceId = resourceId };
            if (addIfMatch && !string.IsNullOrEmpty(resourceMetaETag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", resourceMetaETag);
            }

            return request;
        }

        public RestFsRequest CreateEmptyRequest()
        {
            return new RestFsRequest();
        }

        public RestFsRequest CreateRequestForCreateUser()
        {
            // The body is an empty JSON object rather than no body at all.
            return new RestFsRequest { Body = "{}" };
        }

        /// <summary>
        /// Sets the Win32 creation and modification times, given as Unix milliseconds, through an
        /// update body sent with the win32props option. Unlike the other builders it has no flag:
        /// If-Match is added whenever sourceMetaEtag is non-empty. sourceResource must be non-null
        /// because its Id is read directly.
        /// </summary>
        public RestFsRequest CreateRequestForFileProperties(Resource sourceResource, string sourceMetaEtag, Int64 creationTimeMiliseconds, Int64 lastModificationTimeMiliseconds)
        {
            var request = new RestFsRequest { ResourceId = sourceResource.Id, QueryParameters = new[] { "option=win32props" } };
            request.Body = string.Format("{{\"update\":{{\"ui:win32\": {{\"creationMillis\": {0}, \"lastModificationMillis\": {1}}}}}}}", creationTimeMiliseconds, lastModificationTimeMiliseconds);
            if (!string.IsNullOrEmpty(sourceMetaEtag))
            {
                request.IfMatchHeader = string.Format("\"{0}\"", sourceMetaEtag);
            }

            return request;
        }

        public SharePostRestFsRequest CreateRequestForResourceShare(string resourceId, string shareName, string guestEMail)
        {
            var request = new SharePostRestFsRequest { ResourceId = resourceId };

            // The share is created with an empty pin, Unmountable set to true and a default
            // SharePermission; the body is the serialized list holding this one entry.
            var serverData = new ResourceShareDataForPost
            {
                GuestEMail = guestEMail,
                Name = shareName,
                Permission = new Communication.RestFs.Representations.SharePermission(),
                Pin = string.Empty,
                Unmountable = true,
            };
            
            request.ResourceList.Add(serverData);

            request.Body = this.jsonService.CreateJson(request.ResourceList, indent: false, ignoreNullValue: false);

            return request;
        }
    }
}
