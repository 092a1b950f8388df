using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    /// <summary>
    /// A single resource: Get reads it (with its children), Post asks for an upload address to
    /// overwrite it, Patch changes its name or times. The request's query parameters are appended
    /// to the address.
    /// </summary>
    public class FsResource : FsResourceAbstract
    {
        public FsResource(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
            : base(uriBuilder, httpClient)
        {
        }

        public override RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            return HttpClient.Get<RestFsRequest, T>(GetRequestUri(request), request, cancellationToken);
        }

        public override RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            return HttpClient.Post<RestFsRequest, T>(GetRequestUri(request), request, cancellationToken);
        }

        public override RestFsResponse<T> Patch<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            return HttpClient.Patch<RestFsRequest, T>(GetRequestUri(request), request, cancellationToken);
        }

        private string GetRequestUri(RestFsRequest request)
        {
            return GetUriByResourceId(request.ResourceId) + GetQueryParameters(request);
        }
    }
}
