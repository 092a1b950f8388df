/*
 * Builds download requests for blob resources through the shared REST file-system HTTP client. The
 * constructor rejects a null URI builder or client. Get turns the blob id of a data request into
 * an address through the builder and appends the token query parameter copied from the request's
 * download URI. It then sends a GET with a fresh, empty request object and returns the typed
 * response.
 */
using System;
using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsBlob : IFsResource
    {
        private readonly IUriBuilderByResourceId uriBuilder;

        public FsBlob(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
        {
            if (uriBuilder == null)
            {
                throw new ArgumentNullException("uriBuilder");
            }

            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }

            this.uriBuilder = uriBuilder;
            this.HttpClient = httpClient;
        }

        protected IRestFsHttpClient HttpClient { get; private set; }

        public RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            // Any request that is not a RestFsDataRequest, null included, is reported as a null
            // argument.
            RestFsDataRequest dataRequest = request as RestFsDataRequest;

            if (dataRequest == null)
            {
                throw new ArgumentNullException("request");
            }

            string uri = this.GetUriByResourceId(dataRequest.BlobId);
            // Only the token is taken from the download URI; its other parts are ignored. For
            // example, if the download URI ends in ?token=abc&x=1, the GET goes to the builder's
            // address for the blob id followed by ?token=abc.
            string token = UriHelper.ExtractQueryParamValue(new Uri(dataRequest.DownloadUri), "token");
            var uriForRequest = string.Format("{0}?token={1}", uri, token);

            return this.HttpClient.Get<RestFsRequest, T>(uriForRequest, new RestFsRequest(), cancellationToken);
        }

        public RestFsResponse<T> Patch<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public RestFsResponse<T> Delete<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public string GetUriByResourceId(string resourceId)
        {
            return this.uriBuilder.Build(resourceId);
        }
    }
}
