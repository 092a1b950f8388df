/*
 * Turns exceptions raised during a sync session into state-controller transitions.
 * HandleUnexpectedException tracks and reports the error, signals abort and requests Stopping with
 * UnknownError. HandleExpectedException first signals abort and then sorts the exception by type.
 * An abort request changes nothing further. A session restart marks the controller disconnected
 * and, on expiry, drops the session id. A session stop requests Stopping with the exception's
 * legacy code and path. A false return means the type was not recognised, which leaves any further
 * handling to the caller.
 */
namespace JalneTia.PcSync.Logic.Sync.Core
{
    using System;

    using NLog;

    using SharedCode.Interfaces;

    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionRestart;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;

    public class SyncProcessorErrorController : ISyncProcessorErrorController
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISyncProcessorStateController stateController;
        private readonly ISyncProcessorSessionContext sessionContext;
        private readonly IExceptionReporter exceptionReporter;
        private readonly ITrackingService trackingService;

        public SyncProcessorErrorController(
            ISyncProcessorStateController stateController,
            ISyncProcessorSessionContext sessionContext,
            IExceptionReporter exceptionReporter,
            ITrackingService trackingService)
        {
            if (stateController == null)
            {
                throw new ArgumentNullException("stateController");
            }

            if (sessionContext == null)
            {
                throw new ArgumentNullException("sessionContext");
            }

            if (exceptionReporter == null)
            {
                throw new ArgumentNullException("exceptionReporter");
            }

            if (trackingService == null)
            {
                throw new ArgumentNullException("trackingService");
            }

            this.stateController = stateController;
            this.sessionContext = sessionContext;
            this.exceptionReporter = exceptionReporter;
            this.trackingService = trackingService;
        }

        public void HandleUnexpectedException(Exception ex, string errorTrackingEventName)
        {
            Logger.Fatal("unexpected exception (we should never see this !!!)", ex);

            this.trackingService.TrackError(errorTrackingEventName);
            this.exceptionReporter.ReportException(ex);

            // get out of current state as quickly as possible without further error handling
            Logger.Debug("stopping current session ...");
            this.stateController.AbortForwarder.Abort();
            // No context is available here, so the stop result carries an empty path.
            var stopResultToForward = new StopResult(StopResultCode.UnknownError, string.Empty);
            // ChangeToStopping returns false if the run state is already Stopping or Stopped; the
            // result is ignored here, so an earlier stop result is kept.
            this.stateController.ChangeToStopping(stopResultToForward);
        }

        public bool HandleExpectedException(Exception ex)
        {
            // The abort is signalled before the type checks, so even an unrecognised exception
            // that returns false has already aborted the current forwarder.
            this.stateController.AbortForwarder.Abort();

            // is this an abort requested exception?
            AbortRequestedException abortRequestedException = ex as AbortRequestedException;
            // Checks run in this order and the first matching type wins; an abort request makes no
            // state change here.
            if (abortRequestedException != null)
            {
                Logger.Debug("abort requested");
                return true;
            }

            // check for session restart exceptions
            AbstractSessionRestartException sessionRestartException = ex as AbstractSessionRestartException;
            if (sessionRestartException != null)
            {
                this.HandleSessionRestartException(sessionRestartException);
                return true;
            }

            // check for session stop exceptions
            AbstractSessionStopException sessionStopException = ex as AbstractSessionStopException;
            if (sessionStopException != null)
            {
                this.HandleSessionStopException(sessionStopException);
                return true;
            }

            // unknown exception
            return false;
        }

        private void HandleSessionRestartException(AbstractSessionRestartException ex)
        {
            Logger.Debug(ex);

            // we need to get a new session id for proper behavior of a session restart exception
            if (ex is SessionRestartSessionExpiredException)
            {
                Logger.Debug("session expired");
                this.sessionContext.InvalidateServerSessionId();
            }
            
            Logger.Debug("aborting current session (will delay before restarting next session) ...");
            // Only IsConnected changes; the run state stays as it is, and the listener gets the
            // new snapshot through the controller's queue. If the controller is already
            // disconnected, nothing is queued.
            this.stateController.ChangeIsConnected(false);

            Logger.Debug("waiting for next session ...");
        }

        private void HandleSessionStopException(AbstractSessionStopException ex)
        {
            Logger.Debug(ex);

            // Tracking is optional per exception; a null or empty event name is skipped.
            if (!String.IsNullOrEmpty(ex.ErrorTrackingEventName))
            {
                this.trackingService.TrackError(ex.ErrorTrackingEventName);
            }

            Logger.Debug("stopping current session ...");

            // Falls back to an empty path when the exception carries no context.
            string path = string.Empty;
            IContext context = ex.Context;
            if (context != null)
            {
                path = context.Path;
            }

            // Uses the exception's LegacyStopResultCode, and the first stop request wins, as
            // ChangeToStopping rejects later ones.
            StopResult result = new StopResult(ex.LegacyStopResultCode, path);
            this.stateController.ChangeToStopping(result);
        }
    }
}
