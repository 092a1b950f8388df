/*
 * Assembles a ready RestFs from a context, a response parser and a traffic controller. It builds
 * one HTTP client from all three and hands that client, with the same context, to every resource
 * RestFs creates.
 */
using JalneTia.Communication.RestFs.HttpClient;
using JalneTia.Communication.RestFs.TrafficControl;

namespace JalneTia.Communication.RestFs
{
    public static class RestFsConfigurator
    {
        public static IRestFs Configure(IRestFsContext context, IRestFsResponseParser restFsResponseParser, ITrafficController trafficController)
        {
            RestFsHttpClient restFsHttpClient = new RestFsHttpClient(context, restFsResponseParser, trafficController);
            return new RestFs(context, restFsHttpClient);
        }
    }
}
