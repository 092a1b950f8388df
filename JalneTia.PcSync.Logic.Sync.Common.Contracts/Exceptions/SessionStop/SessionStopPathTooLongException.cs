/*
 * Session-stop exception for a file-system path that is too long.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopPathTooLongException : AbstractSessionStopException
    {
        public SessionStopPathTooLongException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.FileSystemPathTooLong;
            // Same text as ErrorTrackingEventName.FileSystemPathTooLong, written as a literal, so
            // both must be changed together.
            this.ErrorTrackingEventName = "filesystempathtoolong";
        }
    }
}
