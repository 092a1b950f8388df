/*
 * Fetches the user's storage quota from the RestFs service, and creates the user on the server
 * when the service reports it missing. Calls are serialized by one lock. Each call opens a new
 * session through the session manager, builds a fresh RestFs client from program configuration,
 * and issues a GET for user info. A 404 from that GET triggers a POST that creates the user and
 * reads the quota from its response. Session and request failures are logged rather than thrown,
 * and show up only in StatusCode. Any 401 invalidates the session.
 */
namespace SmartDriveSync.Models
{
    using System;
    using System.Net;
    using System.Threading;
    using CommunicationDefinitions.Interfaces;
    using NLog;
    using SharedCode.Interfaces;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.Representations;
    using JalneTia.Communication.RestFs.Request;
    using JalneTia.Communication.RestFs.TrafficControl;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Json;

    /// <summary>
    /// Provides information about storage space.
    /// </summary>
    public class RestFsQuotaProvider : IQuotaProvider, ICredentialsValidator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IProgramConfiguration programConfiguration;
        private readonly ISessionManager sessionManager;
        private readonly ITrackingService trackingService;
        /// <summary>
        /// Shared by every GetQuotaInformation call on this instance, so only one request sequence
        /// runs at a time.
        /// </summary>
        private readonly object quotaProviderLock; // Mutual exclusive object for all concurrent actions

        /// <summary>
        /// Initializes a new instance of the <see cref="RestFsQuotaProvider"/> class.
        /// </summary>
        /// <param name="programConfiguration">The program configuration.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="trackingService">The tracking service.</param>
        public RestFsQuotaProvider(IProgramConfiguration programConfiguration, ISessionManager sessionManager, ITrackingService trackingService)
        {
            this.programConfiguration = programConfiguration;
            this.sessionManager = sessionManager;
            this.trackingService = trackingService;
            this.quotaProviderLock = new object();
        }

        /// <summary>
        /// Gets information about how much storage space remains available.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <returns>An instance of <see cref="IQuotaInformation"/> containing information about how much storage space remains available.</returns>
        public IQuotaInformation GetQuotaInformation(string userName, string password)
        {
            lock (this.quotaProviderLock)
            {
                // Do the lock to prevent multiple requests against the storage, which should not happen.
                return this.GetQuotaInformationInternal(userName, password);
            }
        }

        private IQuotaInformation GetQuotaInformationInternal(string userName, string password)
        {
            // Starts with zero sizes and the default StatusCode. Every early return hands this
            // object back partly or wholly unfilled.
            var quotaInformation = new QuotaInformation();

            ////
            //// Get Session
            ////
            string sessionIdentifier;
            try
            {
                // A new session is requested on every call.
                sessionIdentifier = this.sessionManager.GetNewSessionId(userName, password);
            }
            catch (SessionAuthorizationException exception)
            {
                Logger.Debug(exception);
                // Rejected credentials drop the session and report Unauthorized, even though no
                // RestFs request was sent.
                this.sessionManager.InvalidateSessionId();
                quotaInformation.StatusCode = HttpStatusCode.Unauthorized;
                return quotaInformation;
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
                // Any other session failure returns with StatusCode still at its default value,
                // which does not match any real HTTP response.
                return quotaInformation;
            }

            ////
            //// Build needed dependencies
            ////
            var restFsContext = new RestFsContext(this.programConfiguration.RestFsApiUri, this.programConfiguration.RestFsApiKey, this.programConfiguration.UserAgent, this.programConfiguration.RestFsXuiAppHeader, userName, sessionIdentifier);
            // The JSON service, parser, traffic controller and client are rebuilt on each call
            // from the current configuration values.
            var jsonService = new JsonService();
            var restFsResponseParser = new RestFsResponseParser(jsonService);
            var restFsTrafficController = new TrafficController(new TrafficInterval(this.programConfiguration.TrafficControlBaseIntervalMillis, this.programConfiguration.TrafficControlMaximumStep), this.trackingService);

            IRestFs restFsManager = RestFsConfigurator.Configure(restFsContext, restFsResponseParser, restFsTrafficController);

            var requestManagerFactory = new RestFsRequestCreation(jsonService, new ResourcePathValidator());

            ////
            //// Do the actual requests to fetch space information
            ////
            try
            {
                RestFsRequest request = requestManagerFactory.CreateEmptyRequest();

                // Current and maximum content size and the file size limit come from this
                // user-info response. StatusCode is assigned last, so it changes only if every
                // field was read.
                RestFsResponse<UserInfoWrapper> response = restFsManager.FsUserInfo.Get<UserInfoWrapper>(request, CancellationToken.None);

                quotaInformation.UsedSpace = response.ContentData.Quotas.ContentSize.Current;
                quotaInformation.MaxSpace = response.ContentData.Quotas.ContentSize.Max;
                quotaInformation.MaxFileSize = response.ContentData.Limits.FileSize;
                quotaInformation.StatusCode = response.StatusCode;
            }
            catch (CustomHttpClientException customHttpClientException)
            {
                Logger.Debug(customHttpClientException);
                // An HTTP error carries its status into the result. A 401 also invalidates the
                // session, so the stored session is not used again.
                quotaInformation.StatusCode = customHttpClientException.StatusCode;
                if (customHttpClientException.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.sessionManager.InvalidateSessionId();
                }
            }
            catch (Exception exception)
            {
                // A non-HTTP failure leaves StatusCode at the default and may leave some size
                // fields already set.
                Logger.Debug(exception);
            }

            // Only a 404 from the GET goes on to create the user. Success and every other status
            // return here.
            if (quotaInformation.StatusCode != HttpStatusCode.NotFound)
            {
                return quotaInformation;
            }

            try
            {
                // A 404 is treated as a user that does not exist yet, so a create-user POST is
                // sent, and its response fills the same fields.
                RestFsRequest request = requestManagerFactory.CreateRequestForCreateUser();

                RestFsResponse<UserInfoWrapper> response = restFsManager.FsUserInfo.Post<UserInfoWrapper>(request, CancellationToken.None);

                quotaInformation.UsedSpace = response.ContentData.Quotas.ContentSize.Current;
                quotaInformation.MaxSpace = response.ContentData.Quotas.ContentSize.Max;
                quotaInformation.MaxFileSize = response.ContentData.Limits.FileSize;
                quotaInformation.StatusCode = response.StatusCode;
            }
            catch (CustomHttpClientException customHttpClientException)
            {
                Logger.Debug(customHttpClientException);
                // Same error handling as for the GET, and the POST's status replaces the 404.
                quotaInformation.StatusCode = customHttpClientException.StatusCode;
                if (customHttpClientException.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.sessionManager.InvalidateSessionId();
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
            }

            // If the POST failed without an HTTP status, the result still carries the 404 from the
            // GET.
            return quotaInformation;
        }
    }
}
