/*
 * Overrides only the POST operation: the target URI is built from the request's ResourceId through
 * the inherited lookup, and that same request is handed to the injected HTTP client along with the
 * cancellation token.
 */
using System.Net.Http;
using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsResourceChildren : FsResourceAbstract
    {
        public FsResourceChildren(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
            : base(uriBuilder, httpClient)
        {
        }

        public override RestFsResponse<T> Post<T>(RestFsRequest restFsRequest, CancellationToken cancellationToken)
        {
            var targetUri = GetUriByResourceId(restFsRequest.ResourceId);
            // The client's typed response is returned unchanged, so T is chosen by the caller.
            return HttpClient.Post<RestFsRequest, T>(targetUri, restFsRequest, cancellationToken);
        }
    }
}
