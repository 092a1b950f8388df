using System; 
using System.Threading;
using NLog;
using SharedCode.Interfaces;
using JalneTia.PcSync.Logic.Utilities.Contracts.Time;



namespace Updater
{
    /// <summary>
    /// Provides operations to download the silent update in the background.
    /// </summary>
    public class SilentUpdateDownloader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The delay after an error has occurred. Makes no sense to retry too fast.
        /// </summary>
        private const int DelayAfterErrorMilliseconds = 10 * 60 * 1000;



        /// <summary>
        /// The time provider, instance of TimeProvider in Generic Services
        /// </summary>
        private readonly ITimeProvider timeProvider;

        /// <summary>
        /// Provides the streaming download of the update info file
        /// </summary>
        private readonly IUpdateInfoDownloader updateInfoDownloader;

        /// <summary>
        /// Provides the streaming download of the update executable
        /// </summary>
        private readonly IUpdateExecutableDownloader updateExecutableDownloader;

        /// <summary>
        /// Provides the local update info
        /// </summary>
        private readonly ILocalUpdateInfo localUpdateInfo;

        /// <summary>
        /// Provides the program configuration
        /// </summary>
        private readonly IProgramConfiguration programConfiguration;

        /// <summary>
        /// The cancellation token source, is used to stop the background thread
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;



        /// <summary>
        /// Initializes a new instance of the <see cref="SilentUpdateDownloader"/> class.
        /// </summary>
        /// <param name="timeProvider">The time provider.</param>
        /// <param name="updateInfoDownloader">The update info downloader.</param>
        /// <param name="updateExecutableDownloader">The update executable downloader.</param>
        /// <param name="localUpdateInfo">The local update info.</param>
        /// <param name="programConfiguration">The program configuration.</param>
        /// <exception cref="System.ArgumentNullException">
        /// timeProvider
        /// or
        /// updateInfoDownloader
        /// or
        /// updateExecutableDownloader
        /// or
        /// localUpdateInfo
        /// or
        /// programConfiguration
        /// </exception>
        public SilentUpdateDownloader(
            ITimeProvider timeProvider,
            IUpdateInfoDownloader updateInfoDownloader,
            IUpdateExecutableDownloader updateExecutableDownloader,
            ILocalUpdateInfo localUpdateInfo,
            IProgramConfiguration programConfiguration)
        {
            if (timeProvider == null)
            {
                throw new ArgumentNullException("timeProvider");
            }
            if (updateInfoDownloader == null)
            {
                throw new ArgumentNullException("updateInfoDownloader");
            }
            if (updateExecutableDownloader == null)
            {
                throw new ArgumentNullException("updateExecutableDownloader");
            }
            if (localUpdateInfo == null)
            {
                throw new ArgumentNullException("localUpdateInfo");
            }
            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            this.timeProvider = timeProvider;
            this.updateInfoDownloader = updateInfoDownloader;
            this.updateExecutableDownloader = updateExecutableDownloader;
            this.localUpdateInfo = localUpdateInfo;
            this.programConfiguration = programConfiguration;

            // The source is never replaced, so after Stop any later Start begins a thread that
            // ends at its first cancellation check.
            cancellationTokenSource = new CancellationTokenSource();
        }



        /// <summary>
        /// Starts the background check and download thread
        /// </summary>
        public void Start()
        {
            Logger.Debug("+++");

            // A new Thread is a foreground thread by default, so this loop keeps the process alive
            // until Stop is called.
            var thread = new Thread(RunUpdateLoop) { Name = "UpdateLoop" };
            thread.Start();

            Logger.Debug("---");
        }

        /// <summary>
        /// Stops the background check and download thread
        /// </summary>
        public void Stop()
        {
            Logger.Debug("+++");

            cancellationTokenSource.Cancel();

            Logger.Debug("---");
        }



        /// <summary>
        /// Runs until Stop cancels the token; that is the only way out of the loop. After a failed
        /// pass, the next pass first waits DelayAfterErrorMilliseconds (10 * 60 * 1000 = 600000 ms,
        /// ten minutes) instead of retrying at once.
        /// </summary>
        private void RunUpdateLoop()
        {
            var delay = false;

            while (true)
            {
                try
                {
                    if (delay)
                    {
                        // This wait is inside the try, so a Stop during it raises
                        // OperationCanceledException and ends the loop like the regular sleep
                        // does.
                        timeProvider.SleepMilliseconds(DelayAfterErrorMilliseconds, cancellationTokenSource.Token);
                    }

                    CheckAndDownload();

                    // Cleared only after CheckAndDownload returned without throwing, so one
                    // success ends the error back-off.
                    delay = false;

                    // sleep each programConfiguration.updateCheckInterval seconds
                    timeProvider.SleepMilliseconds(programConfiguration.UpdateCheckInterval, cancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    // usually raised by timeProvider.SleepMilliseconds
                    // which can get canceled in case of Stop
                    // thus we exit the loop now
                    Logger.Debug("OperationCanceledException detected; we exit the loop, downloader thread will end now.");
                    break;
                }
                catch (Exception exception)
                {
                    // Any other failure, such as a network error or an MD5 mismatch, lands here
                    // and keeps the loop alive.
                    Logger.Debug("exception occurred: ", exception);

                    // delay next time
                    delay = true;
                }
            }
        }

        /// <summary>
        /// A rollout is handled once: RolloutId is saved and a new local id is drawn only when the
        /// whole block finishes. If the executable download throws, the save is skipped and the
        /// same rollout is tried again after the error delay.
        /// </summary>
        private void CheckAndDownload()
        {
            // Checked before the network request so a Stop issued between sleeps is honoured
            // without downloading.
            cancellationTokenSource.Token.ThrowIfCancellationRequested();

            Logger.Debug("current local update id: {0}", localUpdateInfo.Id);

            UpdateInfo updateInfo = updateInfoDownloader.DownloadAndValidate(cancellationTokenSource.Token);

            // check whether this rollout has already been handled (no matter if successfully or not)
            if (programConfiguration.RolloutId != updateInfo.RolloutId)
            {
                Logger.Debug("new rollout id found: {0}", updateInfo.RolloutId);

                // A null rule list matches nothing, but the rollout id is still saved below.
                if (updateInfo.UpdateRules != null)
                {
                    // Rules are tried in list order and only the first matching one is downloaded.
                    foreach (UpdateRule updateRule in updateInfo.UpdateRules)
                    {
                        // check matching update rule
                        if (updateRule.IsMatching(localUpdateInfo))
                        {
                            Logger.Debug("matching rule found; version: {0}", updateRule.Version);

                            // download,
                            // validate (md5)
                            // and move into final folder for setup-package
                            updateExecutableDownloader.DownloadAndValidate(
                                updateRule.DownloadFilename,
                                updateRule.Md5Hash,
                                updateRule.Version,
                                cancellationTokenSource.Token);

                            Logger.Debug("download succeeded");

                            // we are done
                            break;
                        }
                    }
                }

                // safe new rollout id, no matter if download succeeded or not
                programConfiguration.RolloutId = updateInfo.RolloutId;

                // new local id is fair
                localUpdateInfo.CreateNextId();
            }
        }
    }
}
