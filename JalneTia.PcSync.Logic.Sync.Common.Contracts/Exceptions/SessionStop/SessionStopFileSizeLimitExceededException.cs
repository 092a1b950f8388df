/*
 * Marks a sync session stop caused by a file that exceeds the size limit, tagging the exception
 * with a legacy stop result code and an error tracking event name.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopFileSizeLimitExceededException : AbstractSessionStopException
    {
        public SessionStopFileSizeLimitExceededException(IContext context, string message, Exception innerException = null)
            : base(context, message, innerException)
        {
            // These tags are set in the constructor body, after the base constructor has run.
            this.LegacyStopResultCode = StopResultCode.FileSizeLimitExceeded;
            // This literal equals ErrorTrackingEventName.FileSizeLimitExceeded, so any change must
            // be made in both places.
            this.ErrorTrackingEventName = "filesizelimitexceeded";
        }
    }
}
