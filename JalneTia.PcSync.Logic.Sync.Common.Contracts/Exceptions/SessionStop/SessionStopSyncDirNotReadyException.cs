/*
 * Session-stop exception for a local sync directory that is not ready.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopSyncDirNotReadyException : AbstractSessionStopException
    {
        public SessionStopSyncDirNotReadyException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.LocalSyncDirNotReady;
            // Same text as ErrorTrackingEventName.LocalSyncDirNotReady, written as a literal, so
            // both must be changed together.
            this.ErrorTrackingEventName = "localsyncdirnotready";
        }
    }
}
