using System.Net.Http;
using System.Threading;
using JalneTia.Communication.RestFs.Request;
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.Helper;

namespace JalneTia.Communication.RestFs.Resources
{
    public class FsResourceShare : FsResourceAbstract
    {
        public FsResourceShare(IUriBuilderByResourceId uriBuilder, IRestFsHttpClient httpClient)
          : base(uriBuilder, httpClient)
        {
        }

        public override RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            var targetUri = GetUriByResourceId(request.ResourceId);
            return HttpClient.Post<RestFsRequest, T>(targetUri, request, cancellationToken);
        }

        /// <summary>
        /// GET still hands over the whole request, so fields besides ResourceId reach the client
        /// too; how they are sent is decided there.
        /// </summary>
        public override RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            var targetUri = GetUriByResourceId(request.ResourceId);
            return HttpClient.Get<RestFsRequest, T>(targetUri, request, cancellationToken);
        }

        /// <summary>
        /// DELETE mirrors the other two verbs and resolves the URI again for each call, so nothing
        /// is kept between requests.
        /// </summary>
        public override RestFsResponse<T> Delete<T>(RestFsRequest request, CancellationToken cancellationToken)
        {
            var targetUri = GetUriByResourceId(request.ResourceId);
            return HttpClient.Delete<RestFsRequest, T>(targetUri, request, cancellationToken);
        }
    }
}
