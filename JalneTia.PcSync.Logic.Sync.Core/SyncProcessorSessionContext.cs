/*
 * Prepares one sync session. Setup runs its steps in a fixed order and returns false at the first
 * one that fails. It checks the run state, the user name, the directories and the new server
 * session id, then calls the quota provider. A missing user name or a rejected login moves the
 * controller to Stopping with AuthorizationFailed. Any other session-id failure only marks the
 * controller disconnected and signals abort, without setting a stop result. ServerSessionId holds
 * the id from the latest successful Setup.
 */
namespace JalneTia.PcSync.Logic.Sync.Core
{
    using System;
    using System.IO;

    using CommunicationDefinitions.Interfaces;

    using NLog;

    using SharedCode.Interfaces;

    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

    public class SyncProcessorSessionContext : ISyncProcessorSessionContext
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISyncProcessorStateController stateController;
        private readonly IProgramConfiguration programConfiguration;
        private readonly IUserConfiguration userConfiguration;
        private readonly ISessionManager sessionManager;
        private readonly IQuotaProvider quotaProvider;
        private readonly ITrackingService trackingService;

        public SyncProcessorSessionContext(
            ISyncProcessorStateController stateController,
            IProgramConfiguration programConfiguration,
            IUserConfiguration userConfiguration,
            ISessionManager sessionManager,
            IQuotaProvider quotaProvider,
            ITrackingService trackingService)
        {
            Logger.Debug("+++");

            if (stateController == null)
            {
                throw new ArgumentNullException("stateController");
            }

            if (programConfiguration == null)
            {
                throw new ArgumentNullException("programConfiguration");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (sessionManager == null)
            {
                throw new ArgumentNullException("sessionManager");
            }

            if (quotaProvider == null)
            {
                throw new ArgumentNullException("quotaProvider");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.stateController = stateController;
            this.programConfiguration = programConfiguration;
            this.userConfiguration = userConfiguration;
            this.sessionManager = sessionManager;
            this.quotaProvider = quotaProvider;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// Set only by InitServerSessionId; InvalidateServerSessionId clears the session manager's
        /// id but leaves this property unchanged.
        /// </summary>
        public string ServerSessionId { get; private set; }

        public void InvalidateServerSessionId()
        {
            this.sessionManager.InvalidateSessionId();
        }

        public bool Setup()
        {
            Logger.Debug("+++");

            // making sure the sync processor is in the correct state; this call should never fail
            if (!this.stateController.InitSingleSession())
            {
                Logger.Debug("---");
                return false;
            }

            // active user name is needed to initialize a session id
            if (!this.HasUserName())
            {
                Logger.Debug("--- user name must not be null or empty");
                return false;
            }

            // need to create directories in file system
            if (!this.PrepareDirectories())
            {
                Logger.Debug("--- failed to init directories");
                return false;
            }

            // server session id is being initialized if we do not have one yet, we do not use a locally saved value
            if (!this.InitServerSessionId())
            {
                Logger.Debug("--- failed to init session id");
                return false;
            }

            // create user account on One Plattform if it doesnt exist
            CreateOnlineStorageUserAccount();

            Logger.Debug("--- ok");
            return true;
        }

        private bool HasUserName()
        {
            // An empty user name is handled like a rejected login: the same tracking event and the
            // AuthorizationFailed stop result.
            if (String.IsNullOrEmpty(this.userConfiguration.UserName))
            {
                this.trackingService.TrackError("authorizationfailed");
                var result = new StopResult(StopResultCode.AuthorizationFailed, String.Empty);
                this.stateController.ChangeToStopping(result);
                return false;
            }

            return true;
        }

        private bool PrepareDirectories()
        {
            // sync folder stored in the registry has to exist to update icon overlays
            var syncDirExists = Directory.Exists(this.programConfiguration.SyncFolderPath);
            var isInitialSetup = !syncDirExists;
            Logger.Debug("sync dir exists: " + syncDirExists);

            if (!WindowsHelper.PrepareDir(this.programConfiguration.UserDataFolderPath, isInitialSetup))
            {
                Logger.Debug("failed to prepare user data dir");
                return false;
            }

            if (!WindowsHelper.PrepareDir(this.programConfiguration.SyncFolderPath, false))
            {
                Logger.Debug("failed to prepare sync dir");
                return false;
            }

            return true;
        }

        private bool InitServerSessionId()
        {
            Logger.Debug("+++");

            try
            {
                // A new id is requested on every Setup, and it overwrites any id kept from an
                // earlier session.
                this.ServerSessionId = this.sessionManager.GetNewSessionId(
                    this.userConfiguration.UserName,
                    this.userConfiguration.Password);

                Logger.Debug("--- ok");
                return true;
            }
            catch (SessionAuthorizationException authorizationException)
            {
                Logger.Debug(authorizationException);

                this.sessionManager.InvalidateSessionId();
                this.stateController.ChangeIsConnected(false);
                this.stateController.AbortForwarder.Abort();
                this.trackingService.TrackError("authorizationfailed");

                var stopResult = new StopResult(StopResultCode.AuthorizationFailed, String.Empty);
                this.stateController.ChangeToStopping(stopResult);

                Logger.Debug("--- failed (session authorization)");
                return false;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);

                this.stateController.ChangeIsConnected(false);
                this.stateController.AbortForwarder.Abort();

                Logger.Debug("--- failed (no connection)");
                return false;
            }
        }

        private void CreateOnlineStorageUserAccount()
        {
            this.quotaProvider.GetQuotaInformation(
                this.userConfiguration.UserName,
                this.userConfiguration.Password);
        }
    }
}
