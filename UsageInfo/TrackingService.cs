namespace UsageInfo
{
    using System;

    using SharedCode.Interfaces;

    /// <summary>
    /// Service to make the tracking available via service locator
    /// </summary>
    public class TrackingService : ITrackingService
    {
        /// <summary>
        /// Supplies the current user's name and hashed account id for TrackEvent.
        /// </summary>
        private readonly IUserConfiguration userConfiguration;
        private readonly ITracking tracking;

        public TrackingService(IUserConfiguration userConfiguration, ITracking tracking)
        {
            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            if (tracking == null)
            {
                throw new ArgumentNullException("tracking");
            }

            this.userConfiguration = userConfiguration;
            this.tracking = tracking;
        }

        /// <summary>
        /// Tracks a tracking event.
        /// </summary>
        /// <param name="section">usually of the form weaecmedia.setup.??? or weaecmedia.appdata.??? to specify in which part of the setup
        /// the event appeared and what the name of the error was</param>
        /// <param name="bereichslabels">some number that appends to the section, so we can, later on, derive a count of occurence of this event</param>
        public bool TrackEvent(string section, string bereichslabels)
        {
            // The user name is passed as the email, so a name without '@' gets the brand suffix
            // added before hashing.
            return tracking.EnQueueTrackingEvent(section, bereichslabels, userConfiguration.UserName, userConfiguration.HashedUasAccountId);
        }

        /// <summary>
        /// Tracks an error.
        /// </summary>
        /// <param name="errorEventName">like missingAdministratorRights, cantRunAsAdministrator, cantWriteAppData - this string is concatenated with event.error. to form the section string</param>
        public void TrackError(string errorEventName)
        {
            tracking.TrackError(errorEventName);
        }

        /// <summary>
        /// Tracks a tracking event, but takes email and hid as parameter.
        /// </summary>
        /// <param name="section">usually of the form weaecmedia.setup.??? or weaecmedia.appdata.??? to specify in which part of the setup
        /// the event appeared and what the name of the error was</param>
        /// <param name="bereichslabels">some number that appends to the section, so we can, later on, derive a count of occurence of this event</param>
        /// <param name="email">email of the user</param>
        /// <param name="hid">hid of the user</param>
        public bool TrackEventForUser(string section, string bereichslabels, string email, string hid)
        {
            // Same as TrackEvent, but the caller chooses the email and hid instead of the stored
            // user configuration.
            return tracking.EnQueueTrackingEvent(section, bereichslabels, email, hid);
        }

        public void Exit()
        {
            tracking.Exit();
        }
    }
}
