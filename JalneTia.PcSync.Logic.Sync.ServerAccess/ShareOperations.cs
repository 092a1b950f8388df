/*
 * Reads, creates and removes shares of server resources through the RestFs share endpoints, and
 * turns each returned share URI into a link through IShareUriBuilder. Every public method first
 * picks the alias share endpoint for alias containers and the normal share endpoint otherwise,
 * then passes the abort forwarder's token to the call. ShareResource does a lookup before it
 * posts, so an existing share for the configured guest address is reused rather than created
 * again. On failure, each method asks the abort forwarder to throw if the context was aborted, so
 * an abort takes precedence over the original error.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    using System;
    using System.Linq;
    using System.Net;

    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.Representations;
    using JalneTia.Communication.RestFs.Request;
    using JalneTia.Communication.RestFs.Resources;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using NLog;

    public class ShareOperations : IShareOperations
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IRestFs restFs;

        private readonly IRestFsRequestCreation restFsRequestCreation;

        /// <summary>
        /// Supplies the cancellation token for every server call and, after a failure, decides
        /// whether the abort exception replaces the caught one.
        /// </summary>
        private readonly IAbortForwarder abortForwarder;

        private readonly IShareUriBuilder shareUriBuilder;

        /// <summary>
        /// Both the key that marks an existing share as ours and the guest address sent when a new
        /// share is created.
        /// </summary>
        private readonly string shareGuestEMail;

        public ShareOperations(
            IRestFs restFs, 
            IRestFsRequestCreation restFsRequestCreation, 
            IAbortForwarder abortForwarder,
            IShareUriBuilder shareUriBuilder, 
            string shareGuestEMail)
        {
            // All five dependencies are required, so a missing one fails at construction and not
            // at the first share call.
            if (restFs == null)
            {
                throw new ArgumentNullException("restFs");
            }
            if (restFsRequestCreation == null)
            {
                throw new ArgumentNullException("restFsRequestCreation");
            }
            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }
            if (shareUriBuilder == null)
            {
                throw new ArgumentNullException("shareUriBuilder");
            }
            if (shareGuestEMail == null)
            {
                throw new ArgumentNullException("shareGuestEMail");
            }

            this.restFs = restFs;
            this.restFsRequestCreation = restFsRequestCreation;
            this.shareUriBuilder = shareUriBuilder;
            this.abortForwarder = abortForwarder;
            this.shareGuestEMail = shareGuestEMail;
        }

        #region Implementation of IShareOperations

        public string ShareResource(IContext context, Resource resource, string resourceName)
        {
            Logger.Debug("+++");
            // Files are rejected before any abort check or server call.
            if (resource.Type == ResourceType.File)
            {
                throw new InvalidOperationException("sharing files is not allowed");
            }

            this.abortForwarder.ThrowExceptionIfAborted(context);
            IFsResource fsResourceShare = resource.Type == ResourceType.Aliascontainer ? this.restFs.FsResourceAliasShare : this.restFs.FsResourceShare;

            // Name sent with a new share; it stays empty if the lookup returns a status other than
            // OK, or fails with any HTTP error other than 404.
            string editedResourceName = string.Empty;
            try
            {
                var restFsRequest = new RestFsRequest { ResourceId = resource.Id };
                var response = fsResourceShare.Get<System.Collections.Generic.List<ResourceShareData>>(restFsRequest, this.abortForwarder.Token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    System.Collections.Generic.List<ResourceShareData> shares = response.ContentData;
                    // The first share whose guest address matches is returned at once, so calling
                    // this twice does not create a duplicate share.
                    foreach (var resourceShareData in shares.Where(resourceShareData => resourceShareData.GuestEMail == this.shareGuestEMail))
                    {
                        return this.shareUriBuilder.Build(resourceShareData.ShareUri);
                    }

                    // With no matching share, the new share reuses the name of the first existing
                    // one; an empty list makes First throw, which this catch does not handle.
                    editedResourceName = shares.First().Name;
                }
            }
            catch (CustomHttpClientException chce)
            {
                // A 404 is taken to mean the resource has no shares yet, so the caller's name is
                // used; other HTTP status codes are swallowed here.
                if (chce.StatusCode == HttpStatusCode.NotFound)
                {
                    editedResourceName = resourceName;
                }
            }

            try
            {
                var restFsRequest = this.restFsRequestCreation.CreateRequestForResourceShare(resource.Id, editedResourceName, this.shareGuestEMail);
                // The response is a dictionary, and the entity of its first entry is taken as the
                // created share.
                var resourceShareResponse = fsResourceShare.Post<System.Collections.Generic.Dictionary<string, ShareCreateResponseEntry>>(restFsRequest, this.abortForwarder.Token);
                ResourceShareData resourceShareData = resourceShareResponse.ContentData.First().Value.Entity;
                Logger.Debug("---");
                return this.shareUriBuilder.Build(resourceShareData.ShareUri);
            }
            catch (Exception)
            {
                Logger.Debug("Exception occurred ---");
                // If the context was aborted, the abort exception surfaces instead of the HTTP or
                // parsing error; otherwise the original exception is rethrown with its stack
                // intact.
                this.abortForwarder.ThrowExceptionIfAborted(context);
                throw;
            }
        }

        public void RemoveResourceShare(IContext context, Resource resource)
        {
            Logger.Debug("+++");
            this.abortForwarder.ThrowExceptionIfAborted(context);
            try
            {
                var fsResourceShare = resource.Type == ResourceType.Aliascontainer ? this.restFs.FsResourceAliasShare : this.restFs.FsResourceShare;

                var restFsRequest = new RestFsRequest { ResourceId = resource.Id };
                // The response body is ignored; success is signalled only by the absence of an
                // exception.
                fsResourceShare.Delete<string>(restFsRequest, this.abortForwarder.Token);
                Logger.Debug("---");
            }
            catch (Exception)
            {
                Logger.Debug("Exception occurred ---");
                this.abortForwarder.ThrowExceptionIfAborted(context);
                throw;
            }
        }

        public string GetShareUri(IContext context, Resource resource)
        {
            Logger.Debug("+++");
            this.abortForwarder.ThrowExceptionIfAborted(context);
            try
            {
                var fsResourceShare = resource.Type == ResourceType.Aliascontainer ? this.restFs.FsResourceAliasShare : this.restFs.FsResourceShare;

                var restFsRequest = new RestFsRequest { ResourceId = resource.Id };
                var shared = fsResourceShare.Get<System.Collections.Generic.List<ResourceShareData>>(restFsRequest, this.abortForwarder.Token);
                // Only the first share is used; an empty list makes First throw, and that
                // exception is rethrown by the catch below.
                var resourceShareData = shared.ContentData.First();
                string result = this.shareUriBuilder.Build(resourceShareData.ShareUri);
                Logger.Debug("---");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Debug("Exception occurred ---");
                this.abortForwarder.ThrowExceptionIfAborted(context);
                var httpClientException = ex as CustomHttpClientException;
                // A 404 becomes an empty string so callers can treat it as not shared and not as
                // an error.
                if (httpClientException != null && (httpClientException.StatusCode == HttpStatusCode.NotFound))
                {
                    return string.Empty;
                }

                throw;
            }
        }

        public bool IsResourceShared(IContext context, Resource resource)
        {
            Logger.Debug("+++");
            this.abortForwarder.ThrowExceptionIfAborted(context);
            try
            {
                var fsResourceShare = resource.Type == ResourceType.Aliascontainer ? this.restFs.FsResourceAliasShare : this.restFs.FsResourceShare;

                var restFsRequest = new RestFsRequest { ResourceId = resource.Id };
                var shared = fsResourceShare.Get<System.Collections.Generic.List<ResourceShareData>>(restFsRequest, this.abortForwarder.Token);
                Logger.Debug("---");
                // Any status other than OK that does not throw yields false; a 404, which throws,
                // also yields false through the catch.
                return shared.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                Logger.Debug("---");
                this.abortForwarder.ThrowExceptionIfAborted(context);
                var httpClientException = ex as CustomHttpClientException;
                if (httpClientException != null && (httpClientException.StatusCode == HttpStatusCode.NotFound))
                {
                    return false;
                }

                throw;
            }
        }

        #endregion
    }
}
