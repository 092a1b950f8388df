/*
 * Base for exceptions that stop a session; a subclass constructor sets the stop code to report and
 * the error-tracking event name.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.SessionStop
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

    public abstract class AbstractSessionStopException : AbstractSyncException
    {
        protected AbstractSessionStopException(IContext context, string message, Exception innerException)
            : base(context, message, innerException)
        {
        }

        /// <summary>
        /// The setters are protected, so only subclasses fill these in. If a subclass leaves them
        /// unset, the code is NoError (the enum's first value) and the name is null.
        /// </summary>
        public StopResultCode LegacyStopResultCode { get; protected set; }

        public string ErrorTrackingEventName { get; protected set; }
    }
}
