/*
 * Builds a sync worker for one session by wiring client and server access into three completion
 * stages and a SyncWorker. Configure takes the scanners and state controllers from the caller. One
 * SyncWorkerData carries the archive tree repository, progress adapter and status notifier, and it
 * is shared by every stage and the worker. The state controller's AbortForwarder is handed to
 * client operations, server inspection, server operations, each stage, share operations and the
 * worker. The download area, transfer directory and rename candidate generator are single
 * instances used by both the client and server operations.
 */
namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration
{
    using System;

    using SharedCode.Interfaces;

    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.TrafficControl;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientAccess;
    using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.Core;
    using JalneTia.PcSync.Logic.Sync.Core.Archive;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.TreeUpdate;
    using JalneTia.PcSync.Logic.Sync.Core.FileReuse;
    using JalneTia.PcSync.Logic.Sync.Core.FileReuse.Update;
    using JalneTia.PcSync.Logic.Sync.Core.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.Core.Update.PathUpdater;
    using JalneTia.PcSync.Logic.Sync.Core.Update.TreeUpdate;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Json;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
    using JalneTia.PcSync.Logic.Utilities.FileSystem;
    using JalneTia.PcSync.Logic.Utilities.Json;

    public class SyncWorkerConfigurator : ISyncWorkerConfigurator
    {
        /// <summary>
        /// Used only as the second argument to shareOperationsConfigurator.Configure.
        /// </summary>
        private const string ShareGuestEmail = "!ano";

        /// <summary>
        /// Supplies the sync folder, user data folder, transfer directory path, RestFs settings and
        /// traffic-control settings read in Configure.
        /// </summary>
        private readonly IProgramConfiguration programConfiguration;

        private readonly IUserConfiguration userConfiguration;

        private readonly ITrackingService trackingService;

        private readonly ITimeProvider timeProvider;

        /// <summary>
        /// Used twice: by the SyncStatusNotifier inside the shared worker data, and directly by the
        /// SyncWorker.
        /// </summary>
        private readonly IShellExtensionRequestsHelper shellExtensionRequestsHelper;


        private readonly ISyncProcessorErrorController errorController;

        /// <summary>
        /// Asked for one share operations object per Configure call, using this call's abort
        /// forwarder and session id.
        /// </summary>
        private readonly IShareOperationsConfigurator shareOperationsConfigurator;

        private readonly IFileHttpClientListener fileHttpClientListener;

        private readonly IFileDownsyncListener fileDownsyncListener;


        /// <summary>
        /// Arguments are checked in parameter order, so the first null one is reported. Fields are
        /// assigned only after all nine pass.
        /// </summary>
        public SyncWorkerConfigurator(
            IProgramConfiguration programConfiguration,
            IUserConfiguration userConfiguration,
            ITrackingService trackingService,
            ITimeProvider timeProvider,
            IShellExtensionRequestsHelper shellExtensionRequestsHelper,
            ISyncProcessorErrorController errorController,
            IShareOperationsConfigurator shareOperationsConfigurator,
            IFileHttpClientListener fileHttpClientListener,
            IFileDownsyncListener fileDownsyncListener)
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

            if (shellExtensionRequestsHelper == null)
            {
                throw new ArgumentNullException("shellExtensionRequestsHelper");
            }

            if (errorController == null)
            {
                throw new ArgumentNullException("errorController");
            }

            if (shareOperationsConfigurator == null)
            {
                throw new ArgumentNullException("shareOperationsConfigurator");
            }

            if (fileHttpClientListener == null)
            {
                throw new ArgumentNullException("fileHttpClientListener");
            }

            if (fileDownsyncListener == null)
            {
                throw new ArgumentNullException("fileDownsyncListener");
            }

            this.programConfiguration = programConfiguration;
            this.userConfiguration = userConfiguration;
            this.trackingService = trackingService;
            this.timeProvider = timeProvider;
            this.shellExtensionRequestsHelper = shellExtensionRequestsHelper;
            this.errorController = errorController;
            this.shareOperationsConfigurator = shareOperationsConfigurator;
            this.fileHttpClientListener = fileHttpClientListener;
            this.fileDownsyncListener = fileDownsyncListener;
        }

        /// <summary>
        /// Each call builds a fresh graph: a new metadata store, archive repository wrappers,
        /// RestFs client and traffic controller. Only the constructor-held services and the
        /// arguments are shared with other calls.
        /// </summary>
        public ISyncWorker Configure(
            ISyncProcessorStateController syncProcessorStateController,
            IBalancedStateController balancedStateController,
            IScanner<IClientScanNode> clientScanner,
            IScanner<IServerScanNode> serverScanner,
            string sessionId)
        {
            if (syncProcessorStateController == null)
            {
                throw new ArgumentNullException("syncProcessorStateController");
            }

            if (balancedStateController == null)
            {
                throw new ArgumentNullException("balancedStateController");
            }

            if (clientScanner == null)
            {
                throw new ArgumentNullException("clientScanner");
            }

            if (serverScanner == null)
            {
                throw new ArgumentNullException("serverScanner");
            }

            // Only null and "" are rejected; a whitespace session id passes.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentException("value must not be null or empty", "sessionId");
            }

            // The same mapper instance is given to both the ServerInspector and the
            // ServerOperations.
            var serverExceptionMapper = new ServerExceptionMapper();

            var archiveNodeSerializer = new ArchiveNodeSerializer();

            // Rooted at the same UserDataFolderPath that the DownloadArea below is given.
            var metaDataStore = new MetaDataStoreJson(this.programConfiguration.UserDataFolderPath);

            // ArchiveTreeRepository is innermost, wrapped by AsyncArchiveTreeRepository, then
            // CachingArchiveTreeRepository. The string names its entry in the store, distinct from
            // the server scan tree's entry.
            var cachingArchiveTreeRepository = new CachingArchiveTreeRepository(
                new AsyncArchiveTreeRepository(
                    new ArchiveTreeRepository(archiveNodeSerializer, metaDataStore, "restfs_archivetree_v2")));

            // The adapter forwards to the caller's state controller, so stages that report through
            // SyncWorkerData report to that controller.
            var syncProgressAdapter = new SyncProgressAdapter(syncProcessorStateController);

            var syncStatusNotifier = new SyncStatusNotifier(this.shellExtensionRequestsHelper);

            // This one instance goes to all three completion stages and the SyncWorker, so they
            // share the same archive repository, progress adapter and notifier.
            var syncWorkerData = new SyncWorkerData(
                cachingArchiveTreeRepository,
                syncProgressAdapter,
                syncStatusNotifier);

            var syncFolder = this.programConfiguration.SyncFolderPath;
            // Shared by ClientOperations, ServerOperations and SyncWorker.
            IDownloadArea downloadArea = new DownloadArea(this.programConfiguration.UserDataFolderPath);

            ITransferDir transferDir = new TransferDir(this.programConfiguration.SyncFileTransferDirPath);

            IRenameCandidateGenerator renameCandidateGenerator = new RenameCandidateGenerator();

            // Built on the caller's client scanner, the same scanner later given to the
            // SyncWorker.
            IEtagValidator etagValidator = new ClientScanTreeEtagValidator(clientScanner);

            var fileCdashComputer = new FileCdashComputer();

            // ClientOperations gets the transfer objects shared with ServerOperations, plus the
            // sync folder path as its last argument.
            IClientOperations clientOperations = new ClientOperations(
                syncProcessorStateController.AbortForwarder,
                downloadArea,
                transferDir,
                renameCandidateGenerator,
                etagValidator,
                new FileCdashComputer(),
                this.fileDownsyncListener,
                syncFolder);

            // Same settings as the server scanner's context; the caller's session id is the only
            // per-call value.
            var restFsContext = new RestFsContext(
                this.programConfiguration.RestFsApiUri,
                this.programConfiguration.RestFsApiKey,
                this.programConfiguration.UserAgent,
                this.programConfiguration.RestFsXuiAppHeader,
                this.userConfiguration.UserName,
                sessionId);

            var trafficInterval = new TrafficInterval(
                this.programConfiguration.TrafficControlBaseIntervalMillis,
                this.programConfiguration.TrafficControlMaximumStep);

            var trafficController = new TrafficController(trafficInterval, this.trackingService);

            IJsonService jsonService = new JsonService();

            ResourcePathValidator resourcePathValidator = new ResourcePathValidator();

            var restFsResponseParser = new RestFsResponseParser(jsonService);

            var restFsRequestCreation = new RestFsRequestCreation(jsonService, resourcePathValidator);

            // Server inspection and server operations share this RestFs client, so all their RestFs
            // calls go through one traffic controller.
            var restFs = RestFsConfigurator.Configure(
                restFsContext,
                restFsResponseParser,
                trafficController);

            // The inspector is used in two places: it is passed to ServerOperations, and it shares
            // restFs with it.
            var serverInspector = new ServerInspector(
                restFs,
                serverExceptionMapper,
                syncProcessorStateController.AbortForwarder,
                restFsRequestCreation);

            // FileHttpClient gets the context directly rather than restFs, so it is not handed the
            // traffic controller. It gets its own response parser and JSON service.
            var fileHttpClient = new FileHttpClient(restFsContext, fileCdashComputer, new RestFsResponseParser(new JsonService()), fileHttpClientListener);



            // ServerOperations combines restFs, request creation, the inspector and the file
            // client with the transfer objects shared with the client side.
            var serverOperations = new ServerOperations(
                restFs,
                restFsRequestCreation,
                serverInspector,
                serverExceptionMapper,
                fileHttpClient,
                downloadArea,
                transferDir,
                renameCandidateGenerator,
                syncProcessorStateController.AbortForwarder);

            // In the unverified-node stage, ServerOperations reaches the path updater only through
            // the conflicts helper factory.
            var serverConflictsHelperFactory = new ServerConflictsHelperFactory(serverOperations);
            var unverifiedPathSelector = new JoinedNodeUnverifiedPathSelectorFactory();
            var unverifiedPathUpdater = new JoinedNodeUnverifiedPathUpdaterFactory(serverConflictsHelperFactory);

            var unverifiedTreeUpdaterFactory = new JoinedNodeUnverifiedTreeUpdaterFactory(
                unverifiedPathSelector,
                unverifiedPathUpdater);

            // This stage, like the two below, takes the shared worker data and the same abort
            // forwarder.
            var unverifiedNodesCompletion = new UnverifiedNodesCompletion(
                syncWorkerData,
                unverifiedTreeUpdaterFactory,
                syncProcessorStateController.AbortForwarder);

            var syncActionPathSelectorFactory = new SyncActionPathSelectorFactory();
            // The sync-action stage's updater gets both client and server operations, so its
            // actions can go to either side.
            var syncActionPathUpdaterFactory = new SyncActionPathUpdaterFactory(clientOperations, serverOperations);

            var syncActionTreeUpdaterFactory = new SyncActionTreeUpdaterFactory(
                syncActionPathSelectorFactory,
                syncActionPathUpdaterFactory);

            var syncActionNodesCompletion = new SyncActionNodesCompletion(
                syncWorkerData,
                syncActionTreeUpdaterFactory,
                syncProcessorStateController.AbortForwarder);

            var nodePathSelectorFactory = new NodePathSelectorFactory<IJoinedNode>();
            var syncResultPathUpdaterFactory = new SyncResultPathUpdaterFactory();
            // The file-reuse stage reaches client and server operations through this task factory.
            // It uses a generic joined-node path selector and a sync-result path updater.
            ITaskFactory copyTaskFactory = new TaskFactory(nodePathSelectorFactory, syncResultPathUpdaterFactory, clientOperations, serverOperations);

            TasksComposerFactory tasksComposerFactory = new TasksComposerFactory(copyTaskFactory);

            var fileReuseNodesCompletion = new FileReuseNodesCompletion(
                syncWorkerData,
                syncProcessorStateController.AbortForwarder,
                tasksComposerFactory);


            // Built per call so the share operations use this call's abort forwarder and session
            // id.
            IShareOperations shareOperations = this.shareOperationsConfigurator.Configure(
                syncProcessorStateController.AbortForwarder,
                ShareGuestEmail,
                sessionId);

            var fileMd5Computer = new FileMd5Computer();

            // The worker receives the caller's scanners and balanced state controller, the three
            // stages, the download area and the held services. The abort forwarder it gets is the
            // same instance given to every other component built here.
            var syncWorker = new SyncWorker(
                syncWorkerData,
                clientScanner,
                serverScanner,
                unverifiedNodesCompletion,
                syncActionNodesCompletion,
                fileReuseNodesCompletion,
                downloadArea,
                this.timeProvider,
                syncProcessorStateController.AbortForwarder,
                balancedStateController,
                this.trackingService,
                this.errorController,
                shareOperations,
                this.shellExtensionRequestsHelper);

            return syncWorker;
        }
    }
}
