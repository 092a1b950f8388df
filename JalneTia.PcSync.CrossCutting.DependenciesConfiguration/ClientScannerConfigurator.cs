/*
 * Builds a client-side scanner for the sync folder. The constructor checks and stores four
 * dependencies, and every Configure call reuses them. Configure checks its own two arguments, then
 * creates a new inspector, folder watcher and three tree updater factories, and passes them with
 * the stored dependencies into a ClientScanner. Inside one call, one unique string generator, one
 * client inspector and one file-system inspection path updater factory are each shared by several
 * of the objects built, so they act on the same folder and the same generator.
 */
namespace JalneTia.PcSync.CrossCutting.DependenciesConfiguration
{
    using SharedCode.Interfaces;

    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientAccess;
    using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.PathUpdater;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Update.TreeUpdate;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater;
    using JalneTia.PcSync.Logic.Sync.ClientScan.Update.TreeUpdate;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Update;
    using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Utilities;
    using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
    using JalneTia.PcSync.Logic.Utilities.Contracts.Time;
    using JalneTia.PcSync.Logic.Utilities.FileSystem;

    /// <summary>
    /// The client scanner configurator.
    /// </summary>
    public class ClientScannerConfigurator : IClientScannerConfigurator
    {
        /// <summary>
        /// The singleton instance of IProgramConfiguration.
        /// </summary>
        private readonly IProgramConfiguration programConfiguration;

        /// <summary>
        /// The singleton instance of <see cref="ITimeProvider"/>.
        /// </summary>
        private readonly ITimeProvider timeProvider;

        /// <summary>
        /// The singleton instance of <see cref="ISyncProcessorErrorController"/>.
        /// </summary>
        private readonly ISyncProcessorErrorController errorController;

        /// <summary>
        /// The singleton instance of <see cref="IClientScanStateListener"/>.
        /// </summary>
        private readonly IClientScanStateListener clientScanStateListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientScannerConfigurator"/> class.
        /// </summary>
        /// <param name="programConfiguration">
        /// The program configuration.
        /// </param>
        /// <param name="timeProvider">
        /// The time provider.
        /// </param>
        /// <param name="errorController">
        /// The error Controller.
        /// </param>
        /// <param name="clientScanStateListener">
        /// The client scan state listener.
        /// </param>
        public ClientScannerConfigurator(
            IProgramConfiguration programConfiguration,
            ITimeProvider timeProvider,
            ISyncProcessorErrorController errorController,
            IClientScanStateListener clientScanStateListener)
        {
            // Every argument is checked before any field is set, so a null argument fails
            // construction at once and the exception names that parameter.
            if (programConfiguration == null)
            {
                throw new System.ArgumentNullException("programConfiguration");
            }

            if (timeProvider == null)
            {
                throw new System.ArgumentNullException("timeProvider");
            }

            if (errorController == null)
            {
                throw new System.ArgumentNullException("errorController");
            }

            if (clientScanStateListener == null)
            {
                throw new System.ArgumentNullException("clientScanStateListener");
            }

            // These four instances last as long as the configurator, so every scanner it builds
            // gets the same time provider, error controller, listener and configuration.
            this.programConfiguration = programConfiguration;
            this.timeProvider = timeProvider;
            this.errorController = errorController;
            this.clientScanStateListener = clientScanStateListener;
        }

        /// <summary>
        /// Builds a new object graph on each call. Only the two arguments and the four stored
        /// fields come from outside, so scanners from separate calls share nothing else.
        /// </summary>
        public IScanner<IClientScanNode> Configure(IBalancedStateController balancedStateController, IAbortForwarder abortForwarder)
        {
            // These checks run before anything is created, so a null argument throws before any
            // watcher or inspector exists.
            if (balancedStateController == null)
            {
                throw new System.ArgumentNullException("balancedStateController");
            }

            if (abortForwarder == null)
            {
                throw new System.ArgumentNullException("abortForwarder");
            }

            // This one generator goes to both path updater factories below, so all strings they
            // draw come from the same instance.
            IUniqueStringGenerator uniqueStringGenerator = new UniqueStringGenerator();

            // The folder path is read once and given to both the inspector and the watcher, so
            // both work on the same root.
            var syncFolderPath = programConfiguration.SyncFolderPath;
            // The same abort forwarder is also passed to the scanner, so one abort reaches both
            // the inspector and the scanner.
            IClientInspector clientInspector = new ClientInspector(abortForwarder, new FileCdashComputer(), syncFolderPath);
            var watcherAdapter = new WatcherAdapter(syncFolderPath);

            // The node task tree updater factory pairs the legacy path selector factory with a
            // path updater factory that uses the shared generator.
            var legacyPathSelectorFactory = new LegacyPathSelectorFactory();
            var nodeTaskPathUpdaterFactory = new NodeTaskPathUpdaterFactory(uniqueStringGenerator);
            INodeTaskTreeUpdaterFactory nodeTaskTreeUpdaterFactory =
                new NodeTaskTreeUpdaterFactory(legacyPathSelectorFactory, nodeTaskPathUpdaterFactory);

            // The two selector factories below are each paired with the same path updater factory.
            // Only the selector differs between the failed-path and undefined-path tree updaters.
            var failedPathSelectorFactory = new FailedPathSelectorFactory();
            var undefinedPathSelectorFactory = new UndefinedPathSelectorFactory();
            // One instance serves both default tree updater factories, so both reach the file
            // system through the same clientInspector, timeProvider and generator.
            IDefaultPathUpdaterFactory<IClientScanNode> fileSystemInspectionPathUpdaterFactory =
                new FileSystemInspectionPathUpdaterFactory(
                    timeProvider,
                    uniqueStringGenerator,
                    clientInspector);

            // Pairs the failed-path selector factory with the shared file-system inspection path
            // updater factory.
            IDefaultTreeUpdaterFactory<IClientScanNode> failPathTreeUpdaterFactory =
                new DefaultTreeUpdaterFactory<IClientScanNode>(
                    failedPathSelectorFactory,
                    fileSystemInspectionPathUpdaterFactory);
            // Same path updater factory as above, combined with the undefined-path selector
            // factory instead.
            IDefaultTreeUpdaterFactory<IClientScanNode> undefinedPathTreeUpdaterFactory =
                new DefaultTreeUpdaterFactory<IClientScanNode>(
                    undefinedPathSelectorFactory,
                    fileSystemInspectionPathUpdaterFactory);

            // The two IDefaultTreeUpdaterFactory arguments have the same type. If the fail and
            // undefined factories were swapped, the code would still compile but each path kind
            // would go to the other selector, so keep the order the same as the constructor's
            // parameters.
            return new ClientScanner(
                    timeProvider,
                    abortForwarder,
                    watcherAdapter,
                    nodeTaskTreeUpdaterFactory,
                    failPathTreeUpdaterFactory,
                    undefinedPathTreeUpdaterFactory,
                    balancedStateController,
                    errorController,
                    clientScanStateListener);
        }
    }
}
