/*
 * Builds a server inspector for one user session. It checks its inputs and combines configuration
 * values with the user name and session id into a RestFs context. It then builds a response parser
 * and a traffic controller, gets a RestFs client from RestFsConfigurator, and wraps that client
 * with an exception mapper and request builder into a ServerInspector. A single JsonService is
 * shared by the parser and the request builder, and nothing is kept between calls.
 */
namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration
{
    using System;

    using SharedCode.Interfaces;

    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.TrafficControl;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Json;

    /// <summary>
    /// The class has no fields, so each Configure call is independent and returns a new inspector
    /// with its own RestFs client.
    /// </summary>
    public class ServerInspectorConfigurator : IServerInspectorConfigurator
    {
        /// <summary>
        /// Configures a new server inspector.
        /// </summary>
        /// <param name="programConfiguration">
        /// A business configuration.
        /// </param>
        /// <param name="trackingService">
        /// A tracking service.
        /// </param>
        /// <param name="abortForwarder">
        /// Controller to abort processing.
        /// </param>
        /// <param name="userName">
        /// User name of the current session.
        /// </param>
        /// <param name="sessionId">
        /// Current session id.
        /// </param>
        /// <returns>
        /// An <see cref="IServerInspector"/> instance.
        /// </returns>
        public IServerInspector Configure(IProgramConfiguration programConfiguration, ITrackingService trackingService, IAbortForwarder abortForwarder, string userName, string sessionId)
        {
            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            // Only sessionId gets an empty-string check; userName is passed to the context as
            // given. An empty sessionId throws ArgumentException rather than
            // ArgumentNullException.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentException("value must not be null or empty", "sessionId");
            }

            // Combines endpoint, key, user agent and header values from configuration with the
            // session's user name and id, so every request made through this client carries that
            // session.
            IRestFsContext restFsContext = new RestFsContext(
                programConfiguration.RestFsApiUri,
                programConfiguration.RestFsApiKey,
                programConfiguration.UserAgent,
                programConfiguration.RestFsXuiAppHeader,
                userName,
                sessionId);

            // This one instance is used both for parsing responses and for building requests.
            var jsonService = new JsonService();

            IRestFsResponseParser restFsResponseParser = new RestFsResponseParser(jsonService);

            // The interval is built from the configured base milliseconds and maximum step, and
            // the caller's tracking service is passed to the traffic controller.
            ITrafficController trafficController = new TrafficController(
                     new TrafficInterval(
                         programConfiguration.TrafficControlBaseIntervalMillis,
                         programConfiguration.TrafficControlMaximumStep),
                     trackingService);

            // The context, parser and traffic controller must all exist before this call, since
            // the configurator takes them as inputs.
            IRestFs restFs = RestFsConfigurator.Configure(restFsContext, restFsResponseParser, trafficController);

            var serverExceptionMapper = new ServerExceptionMapper();

            IResourcePathValidator resourcePathValidator = new ResourcePathValidator();
            IRestFsRequestCreation restFsRequestCreation = new RestFsRequestCreation(jsonService, resourcePathValidator);

            // The abort forwarder passed in goes into the inspector, so the caller can abort its
            // server work.
            return new ServerInspector(restFs, serverExceptionMapper, abortForwarder, restFsRequestCreation);
        }
    }
}
