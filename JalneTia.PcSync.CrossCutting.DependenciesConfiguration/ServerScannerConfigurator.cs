/*
 * Builds a server scanner for one session from long-lived services held by the instance and from
 * per-call collaborators. The constructor keeps six services; each Configure call then builds a
 * new object graph around them. That graph runs from a RestFs client with its own traffic
 * controller, to a ServerInspector, to the tree updater factory, a layered tree repository and an
 * exclusion marker. The per-call abort forwarder goes both to the inspector and to the scanner
 * itself.
 */
namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration
{
    using System;

    using SharedCode.Interfaces;

    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.TrafficControl;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Update.PathUpdater;
    using JalneTia.PcSync.Logic.Sync.ServerScan.TreeRepository;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Json;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan;
    using JalneTia.PcSync.Logic.Utilities.Json;

    public class ServerScannerConfigurator : IServerScannerConfigurator
    {
        /// <summary>
        /// Read on every Configure call for the RestFs endpoint, key, user agent, app header,
        /// traffic-control settings and user data folder.
        /// </summary>
        private readonly IProgramConfiguration programConfiguration;

        /// <summary>
        /// Used in Configure for its UserName in the RestFs context, and handed whole to the
        /// user-defined exclusions.
        /// </summary>
        private readonly IUserConfiguration userConfiguration;

        /// <summary>
        /// Handed to each TrafficController built in Configure.
        /// </summary>
        private readonly ITrackingService trackingService;

        /// <summary>
        /// Like errorController and serverScanStateListener, it is passed unchanged to every
        /// ServerScanner created here.
        /// </summary>
        private readonly ITimeProvider timeProvider;

        private readonly ISyncProcessorErrorController errorController;

        private readonly IServerScanStateListener serverScanStateListener;

        /// <summary>
        /// Arguments are checked in parameter order, so the first null one is the one reported. No
        /// field is assigned unless all six pass.
        /// </summary>
        public ServerScannerConfigurator(
            IProgramConfiguration programConfiguration,
            IUserConfiguration userConfiguration,
            ITrackingService trackingService,
            ITimeProvider timeProvider,
            ISyncProcessorErrorController errorController,
            IServerScanStateListener serverScanStateListener)
        {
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

            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }

            if (errorController == null)
            {
                throw new ArgumentNullException("errorController");
            }

            if (serverScanStateListener == null)
            {
                throw new ArgumentNullException("serverScanStateListener");
            }

            this.programConfiguration = programConfiguration;
            this.userConfiguration = userConfiguration;
            this.trackingService = trackingService;
            this.timeProvider = timeProvider;
            this.errorController = errorController;
            this.serverScanStateListener = serverScanStateListener;
        }

        /// <summary>
        /// Nothing built here is cached between calls. Two calls yield two scanners with separate
        /// RestFs clients, traffic controllers and repository wrappers, sharing only the
        /// constructor-held services.
        /// </summary>
        public IScanner<IServerScanNode> Configure(
            IBalancedStateController balancedStateController,
            IAbortForwarder abortForwarder,
            string sessionId)
        {
            if (balancedStateController == null)
            {
                throw new ArgumentNullException("balancedStateController");
            }

            if (abortForwarder == null)
            {
                throw new ArgumentNullException("abortForwarder");
            }

            // IsNullOrEmpty rejects null and "" only, so a whitespace-only session id passes.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentException("value must not be null or empty", "sessionId");
            }

            // The session id is the only per-call value in the context; the user name and the rest
            // come from the held configurations.
            var restFsContext = new RestFsContext(
                this.programConfiguration.RestFsApiUri,
                this.programConfiguration.RestFsApiKey,
                this.programConfiguration.UserAgent,
                this.programConfiguration.RestFsXuiAppHeader,
                this.userConfiguration.UserName,
                sessionId);

            IJsonService jsonService = new JsonService();
            var restFsResponseParser = new RestFsResponseParser(jsonService);
            var restFsRequestCreation = new RestFsRequestCreation(jsonService, new ResourcePathValidator());

            // Base interval and maximum step come from program configuration, so every scanner
            // built here is throttled with the same settings.
            var trafficInterval = new TrafficInterval(
                this.programConfiguration.TrafficControlBaseIntervalMillis,
                this.programConfiguration.TrafficControlMaximumStep);

            var trafficController = new TrafficController(trafficInterval, this.trackingService);

            // The traffic controller is wired into this client, so server calls made through it by
            // the inspector use that controller.
            var restFs = RestFsConfigurator.Configure(
                restFsContext,
                restFsResponseParser,
                trafficController);

            var serverExceptionMapper = new ServerExceptionMapper();

            var serverInspector = new ServerInspector(
                restFs,
                serverExceptionMapper,
                abortForwarder,
                restFsRequestCreation);

            var pathSelectorFactory = new ServerScanUnverifiedPathSelectorFactory();
            // Of the two factories, only the updater is given server access, through
            // serverInspector; the selector factory takes no arguments.
            var pathUpdaterFactory = new ServerScanUnverifiedPathUpdaterFactory(serverInspector);

            var treeUpdaterFactory = new DefaultTreeUpdaterFactory<IServerScanNode>(
                pathSelectorFactory,
                pathUpdaterFactory);

            var nodeSerializer = new ServerScanNodeSerializer();
            // One store instance rooted at UserDataFolderPath backs both the scan tree repository
            // and the user-defined exclusions.
            var metaDataStore = new MetaDataStoreJson(programConfiguration.UserDataFolderPath);

            // MetaDataStoreTreeRepository is innermost, wrapped by AsyncTreeRepository, then
            // CachingTreeRepository, so the scanner reaches the caching layer first. The string
            // names the entry it uses in the store.
            IServerScanTreeRepository treeRepository = new CachingTreeRepository(
                new AsyncTreeRepository(
                    new MetaDataStoreTreeRepository(nodeSerializer, metaDataStore, "restfs_serverscantree")));

            var userDefinedExclusions = new UserDefinedExclusions(metaDataStore, userConfiguration);
            var specialFoldersExclusions = new SpecialFoldersExclusions();
            // Special-folder exclusions are passed first and user-defined ones second.
            IExclusionMarker exclusionMarker = new ExclusionMarker(specialFoldersExclusions, userDefinedExclusions);

            return new ServerScanner(
                treeRepository,
                treeUpdaterFactory,
                exclusionMarker,
                abortForwarder,
                this.timeProvider,
                balancedStateController,
                this.errorController,
                this.serverScanStateListener);
        }
    }
}
