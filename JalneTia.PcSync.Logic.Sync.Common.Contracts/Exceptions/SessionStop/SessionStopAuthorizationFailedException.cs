/*
 * Session-stop exception for failed authorization.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopAuthorizationFailedException : AbstractSessionStopException
    {
        public SessionStopAuthorizationFailedException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.AuthorizationFailed;
            // Same text as ErrorTrackingEventName.AuthorizationFailed, written as a literal, so
            // both must be changed together.
            this.ErrorTrackingEventName = "authorizationfailed";
        }
    }
}
