using System.Threading;

namespace JalneTia.Communication.RestFs.TrafficControl
{
    /// <summary>
    /// Paces requests by the traffic hint the server sends with each response.
    /// </summary>
    public interface ITrafficController
    {
        void SetCurrentTrafficHint(string headerValue);

        void DelayThisRequest(CancellationToken token);
    }
}
