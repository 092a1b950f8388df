namespace UsageInfo
{
    /// <summary>
    /// interface for Tracking class
    /// </summary>
    public interface ITracking
    {
        /// <summary>
        /// acts as a tombstone, later on TrackingEvents (via EnQueueTrackingEvent) are not allowed any more
        /// also, wait for queue having been emptied and the last element having been handled/sent
        /// </summary>
        void Exit();

        /// <summary>
        /// Returns false when the event was dropped, because enqueuing is stopped or the queue is
        /// full.
        /// </summary>
        bool EnQueueTrackingEvent(string section, string bereichslabels, string email, string hid);

        /// <summary>
        /// Starts the sender thread; Exit only drains the queue after this was called.
        /// </summary>
        void StartTracking();

        /// <summary>
        /// adds an error, this is later on reported in a tracking event
        /// </summary>
        /// <param name="errorEventName">like missingAdministratorRights, cantRunAsAdministrator, cantWriteAppData - this string is concatenated with event.error. to form the section string</param>
        void TrackError(string errorEventName);
    }
}
