using System.Net.Http;
using System.Threading;
using JalneTia.Communication.RestFs.Helper;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsResourceChildrenCopy : FsResourceAbstract
    {
        public FsResourceChildrenCopy(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
            : base(uriBuilder, httpClient)
        {
        }

        public override RestFsResponse<T> Post<T>(RestFsRequest restFsRequest, CancellationToken cancellationToken)
        {
            var targetUri = GetUriByResourceId(restFsRequest.ResourceId);
            // Whatever the client returns for T comes back as is; this method neither inspects nor
            // retries the response.
            return HttpClient.Post<RestFsRequest, T>(targetUri, restFsRequest, cancellationToken);
        }
    }
}
