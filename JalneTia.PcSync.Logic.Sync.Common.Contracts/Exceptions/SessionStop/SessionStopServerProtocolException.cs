/*
 * Marks a sync session stop caused by a server protocol problem, tagging the exception with a
 * legacy stop result code and an error tracking event name.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopServerProtocolException : AbstractSessionStopException
    {
        public SessionStopServerProtocolException(IContext context, string message, Exception innerException = null)
            : base(context, message, innerException)
        {
            // Message and inner exception pass unchanged to the base constructor; this class adds
            // only these two tags.
            this.LegacyStopResultCode = StopResultCode.ServerProtocolProblem;
            // This literal equals ErrorTrackingEventName.ServerProtocolProblem, so any change must
            // be made in both places.
            this.ErrorTrackingEventName = "serverprotocolproblem";
        }
    }
}
