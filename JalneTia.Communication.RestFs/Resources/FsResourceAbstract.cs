/*
 * Provides a shared base for file-system resource endpoints. It validates and stores a URI builder
 * and the HTTP client, exposes the client to subclasses, and maps a resource id to its address
 * through the builder. The verb methods and the address lookup are virtual, so a derived resource
 * can replace them. GetQueryParameters lets a derived resource turn a request's query parameters
 * into a query string.
 */
using System;
using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsResourceAbstract : IFsResource
    {
        private readonly IUriBuilderByResourceId uriBuilder;

        /// <summary>
        /// The constructor is protected, so instances come only from derived classes; both
        /// arguments must be non-null.
        /// </summary>
        protected FsResourceAbstract(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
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

        public virtual RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public virtual RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public virtual RestFsResponse<T> Patch<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public virtual RestFsResponse<T> Delete<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class
        {
            throw new NotImplementedException();
        }

        public virtual string GetUriByResourceId(string resourceId)
        {
            return this.uriBuilder.Build(resourceId);
        }

        /// <summary>
        /// Joins the parameters in enumeration order, with ? before the first and &amp; between the
        /// rest. For example, [a=1, b=2] gives ?a=1&amp;b=2, and null or empty parameters give an
        /// empty string. Each item is appended through its string form, without escaping.
        /// </summary>
        protected string GetQueryParameters(RestFsRequest request)
        {
            string uri = string.Empty;

            if (request.QueryParameters == null)
            {
                return uri;
            }

            foreach (var queryParameter in request.QueryParameters)
            {
                uri += string.IsNullOrEmpty(uri) ? "?" : "&";
                uri += queryParameter;
            }

            return uri;
        }
    }
}
