/*
 * Session-stop exception for a file-system permission problem.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopFileSystemPermissionException : AbstractSessionStopException
    {
        public SessionStopFileSystemPermissionException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.FileSystemPermissionProblem;
            // Same text as ErrorTrackingEventName.FileSystemPermissionProblem, written as a
            // literal, so both must be changed together.
            this.ErrorTrackingEventName = "filesystempermissionproblem";
        }
    }
}
