/*
 * Accesses the user-info endpoint at one fixed address given at construction, not an address built
 * from a resource id. Post and Get pass the caller's request and cancellation token straight to
 * the shared HTTP client with that address and return its typed response.
 */
using System;
using System.Threading;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsUserInfo : IFsResource
    {
        private readonly string uri;

        /// <summary>
        /// The address must not be null, though an empty string is accepted; the client must not be
        /// null.
        /// </summary>
        public FsUserInfo(string uri, IRestFsHttpClient httpClient)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }

            this.uri = uri;
            this.HttpClient = httpClient;
        }

        protected IRestFsHttpClient HttpClient { get; private set; }

        public RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            return this.HttpClient.Post<RestFsRequest, T>(this.uri, request, cancellationToken);
        }

        public RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken token) where T : class
        {
            return this.HttpClient.Get<RestFsRequest, T>(this.uri, request, token);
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
            throw new NotImplementedException();
        }
    }
}
