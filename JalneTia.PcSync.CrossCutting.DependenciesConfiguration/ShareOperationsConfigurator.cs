/*
 * Builds a ready IShareOperations for one share session by wiring a REST file-system client stack
 * from program settings, the user name and per-call arguments. The constructor only checks and
 * stores three injected services. Configure validates its arguments, then creates a context, a
 * JSON service shared by the response parser and the request builder, a traffic controller fed by
 * the tracking service, and a share URI builder, and hands them all to ShareOperations. Each call
 * builds new objects; only the injected services are reused across calls.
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
    using JalneTia.PcSync.Logic.Utilities;

    /// <summary>
    /// Configure the IShareOperations and dependencies.
    /// </summary>
    public class ShareOperationsConfigurator : IShareOperationsConfigurator
    {
        /// <summary>
        /// The program configuration.
        /// </summary>
        private readonly IProgramConfiguration programConfiguration;

        /// <summary>
        /// The user configuration.
        /// </summary>
        private readonly IUserConfiguration userConfiguration;

        /// <summary>
        /// The tracking service.
        /// </summary>
        private readonly ITrackingService trackingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShareOperationsConfigurator"/> class.
        /// Injection constructor.
        /// </summary>
        /// <param name="programConfiguration">The program configuration.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="trackingService">The tracking service.</param>
        public ShareOperationsConfigurator(IProgramConfiguration programConfiguration, IUserConfiguration userConfiguration, ITrackingService trackingService)
        {
            // Each dependency is checked on its own, so the exception names the exact parameter
            // that was null.
            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.programConfiguration = programConfiguration;
            this.userConfiguration = userConfiguration;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// Configure IShareOperations parameters.
        /// </summary>
        /// <param name="abortForwarder">The abort forwarder.</param>
        /// <param name="shareGuestEmail">The share guest email.</param>
        /// <param name="sessionId">The session id.</param>
        /// <returns>
        /// The configured IShareOperations.
        /// </returns>
        public IShareOperations Configure(IAbortForwarder abortForwarder, string shareGuestEmail, string sessionId)
        {
            // All three arguments are checked before any object is built, so bad input throws
            // without creating a context or traffic controller.
            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            // Empty strings are rejected just like null; otherwise an empty guest email or session
            // id would pass on unchecked.
            if (string.IsNullOrEmpty(shareGuestEmail))
            {
                throw new ArgumentException("value must not be null or empty", "shareGuestEmail");
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentException("value must not be null or empty", "sessionId");
            }

            // The context mixes fixed program settings (API URI, key, user agent, app header) with
            // the user's name and the caller's session id, so it belongs to one session.
            var restFsContext = new RestFsContext(this.programConfiguration.RestFsApiUri, this.programConfiguration.RestFsApiKey, this.programConfiguration.UserAgent, this.programConfiguration.RestFsXuiAppHeader, this.userConfiguration.UserName, sessionId);
            // One JsonService instance serves both the response parser and the request creation
            // below.
            var jsonService = new Logic.Utilities.Json.JsonService();

            var restFsResponseParser = new RestFsResponseParser(jsonService);

            // The interval is seeded from the configured base interval in milliseconds and the
            // maximum step; the controller also gets the injected tracking service.
            var trafficInterval = new TrafficInterval(this.programConfiguration.TrafficControlBaseIntervalMillis, this.programConfiguration.TrafficControlMaximumStep);
            var trafficController = new TrafficController(trafficInterval, this.trackingService);

            var restFs = RestFsConfigurator.Configure(restFsContext, restFsResponseParser, trafficController);
            var requestCreation = new RestFsRequestCreation(jsonService, new ResourcePathValidator());
            // The share URI builder takes the configured format string and the same user name used
            // in the context.
            var shareUriBuilder = new ShareUriBuilder(this.programConfiguration.RestFsShareUriFormat, this.userConfiguration.UserName);
            // The abort forwarder and guest email are passed to ShareOperations unchanged.
            return new ShareOperations(restFs, requestCreation, abortForwarder, shareUriBuilder, shareGuestEmail);
        }
    }
}
