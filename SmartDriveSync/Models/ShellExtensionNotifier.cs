namespace SmartDriveSync.Models
{
    using System.Threading;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;

    /// <summary>
    /// The shell extension notify service realization.
    /// </summary>
    public class ShellExtensionNotifier : IShellExtensionNotifier
    {
        #region Fields

        private readonly IShellExtensionNotificationEventList eventList;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellExtensionNotifier"/> class.
        /// </summary>
        /// <param name="eventList">
        /// The event list.
        /// </param>
        public ShellExtensionNotifier(IShellExtensionNotificationEventList eventList)
        {
            this.eventList = eventList;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Notify subscribers that directory listing has changed.
        /// </summary>
        public void NotifyRefreshDirectoryList()
        {
            foreach (string eventName in this.eventList.GetEventNames())
            {
                // Opens the subscriber's named event if it exists and creates it otherwise. Set
                // wakes any waiting subscriber. After Close the event stays signalled only while
                // some other handle to it is open. A name listed twice is set twice.
                var endEvent = new EventWaitHandle(
                    false,
                    EventResetMode.ManualReset,
                    eventName);
                endEvent.Set();
                endEvent.Close();
            }
        }

        #endregion // Methods
    }
}
