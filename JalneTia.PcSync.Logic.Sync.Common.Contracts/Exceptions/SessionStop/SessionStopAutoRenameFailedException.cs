/*
 * Session-stop exception for a failed automatic rename, reported as a name-mapping conflict; the
 * inner exception is optional.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopAutoRenameFailedException : AbstractSessionStopException
    {
        public SessionStopAutoRenameFailedException(IContext context, string message, Exception innerException = null)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.FileSystemNameMappingConflict;
            // Same text as ErrorTrackingEventName.FileSystemNameMappingConflict, written as a
            // literal, so both must be changed together.
            this.ErrorTrackingEventName = "filesystemnamemappingconflict";
        }
    }
    
}
