using System.Net.Http;
using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsResourceChildrenMove : FsResourceAbstract
    {
        public FsResourceChildrenMove(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
            : base(uriBuilder, httpClient)
        {
        }

        public override RestFsResponse<T> Post<T>(RestFsRequest restFsRequest, CancellationToken cancellationToken)
        {
            // The URI is looked up on every call rather than cached, so each request may target a
            // different resource.
            var targetUri = GetUriByResourceId(restFsRequest.ResourceId);
            return HttpClient.Post<RestFsRequest, T>(targetUri, restFsRequest, cancellationToken);
        }
    }
}
