/*
 * Session-stop exception for exceeding storage capacity on the server.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public class SessionStopStorageCapacityServerException : AbstractSessionStopException
    {
        public SessionStopStorageCapacityServerException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
            this.LegacyStopResultCode = StopResultCode.StorageCapacityServerExceeded;
            // Same text as ErrorTrackingEventName.StorageCapacityServerExceeded, written as a
            // literal, so both must be changed together.
            this.ErrorTrackingEventName = "storagecapacityserverexceeded";
        }
    }
}
