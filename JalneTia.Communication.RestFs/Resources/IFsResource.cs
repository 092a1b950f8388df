using System.Threading;
using JalneTia.Communication.RestFs.Request;

namespace JalneTia.Communication.RestFs.Resources
{
    /// <summary>
    /// One endpoint of the cloud file server; each verb sends the request and parses the answer
    /// into T.
    /// </summary>
    public interface IFsResource
    {
        RestFsResponse<T> Post<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class;

        RestFsResponse<T> Get<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class;

        RestFsResponse<T> Patch<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class;

        RestFsResponse<T> Delete<T>(RestFsRequest request, CancellationToken cancellationToken) where T : class;

        string GetUriByResourceId(string resourceId);
    }
}
