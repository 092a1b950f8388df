namespace SmartDriveSync.Models
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO.Pipes;
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;

    /// <summary>
    /// Realisation of the shell extension notification event list.
    /// </summary>
    public class ShellExtensionNotificationEventList : IShellExtensionNotificationEventList
    {
        #region Fields

        private readonly object listLock;
        /// <summary>
        /// Keyed by pipe connection, so each connection has one event name, but several connections
        /// may share a name.
        /// </summary>
        private readonly ConcurrentDictionary<NamedPipeServerStream, string> eventNames;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellExtensionNotificationEventList"/> class.
        /// </summary>
        public ShellExtensionNotificationEventList()
        {
            this.listLock = new object();
            this.eventNames = new ConcurrentDictionary<NamedPipeServerStream, string>();
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Adds a subscribed connection.
        /// </summary>
        /// <param name="conn">
        /// The connection.
        /// </param>
        /// <param name="eventName">
        /// The event name.
        /// </param>
        public void Add(NamedPipeServerStream conn, string eventName)
        {
            lock (this.listLock)
            {
                // Adding a connection that is already present keeps its first name and ignores the
                // new one.
                this.eventNames.TryAdd(conn, eventName);
            }
        }

        /// <summary>
        /// Removes a subscribed connection.
        /// </summary>
        /// <param name="conn">
        /// The connection.
        /// </param>
        public void Remove(NamedPipeServerStream conn)
        {
            lock (this.listLock)
            {
                string eventName;
                // Removing an unknown connection does nothing.
                this.eventNames.TryRemove(conn, out eventName);
            }
        }

        /// <summary>
        /// Gets all subscribed event names.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{String}"/> of subscribed event names.
        /// </returns>
        public IEnumerable<string> GetEventNames()
        {
            lock (this.listLock)
            {
                // The lock covers only the read of Values. The caller enumerates the result after
                // the lock is released.
                return this.eventNames.Values;
            }
        }

        #endregion // Methods
    }
}
