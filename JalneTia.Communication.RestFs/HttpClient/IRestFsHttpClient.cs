using System.Threading;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// Sends one request to an address and parses a successful answer into TResult. Every other
    /// answer, 304 included, throws CustomHttpClientException with its status; a network failure
    /// or time-out throws HttpTemporaryProblemException.
    /// </summary>
    public interface IRestFsHttpClient
    {
        RestFsResponse<TResult> Get<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class;

        RestFsResponse<TResult> Post<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class;

        RestFsResponse<TResult> Patch<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class;

        RestFsResponse<TResult> Delete<TRequest, TResult>(string uri, TRequest request, CancellationToken cancellationToken)
            where TRequest : RestFsRequest where TResult : class;
    }
}
