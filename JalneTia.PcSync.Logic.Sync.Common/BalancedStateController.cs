/*
 * Tracks four snapshot versions, a not-balanced and a balanced one for both client and server, and
 * derives one balanced flag from them. Each setter stores its value under a shared lock and then
 * recomputes the flag. The listener given to the constructor is called only when the flag flips,
 * and it receives the new value. The state counts as balanced once both balanced versions have
 * been set and each is at least as high as its not-balanced counterpart.
 */
namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Implements IBalancedStateController.
    /// </summary>
    public class BalancedStateController : IBalancedStateController
    {
        private readonly IBalancedStateListener balancedStateListener;
        private readonly object locker;
        private ulong clientNotBalancedSnapshotVersion;
        /// <summary>
        /// The not-balanced versions start at 0, but the balanced versions stay null until first
        /// set, meaning no balanced snapshot is known yet.
        /// </summary>
        private ulong? clientBalancedSnapshotVersion;
        private ulong serverNotBalancedSnapshotVersion;
        private ulong? serverBalancedSnapshotVersion;
        private bool isBalanced;

        /// <summary>
        /// Initializes a new instance of the <see cref="BalancedStateController"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// balancedStateListener must not be null
        /// </exception>
        /// <param name="balancedStateListener">
        /// The balanced state listener.
        /// </param>
        public BalancedStateController(IBalancedStateListener balancedStateListener)
        {
            if (balancedStateListener == null)
            {
                throw new ArgumentNullException("balancedStateListener");
            }

            this.balancedStateListener = balancedStateListener;
            this.locker = new object();
            this.clientNotBalancedSnapshotVersion = 0;
            this.clientBalancedSnapshotVersion = null;
            this.serverNotBalancedSnapshotVersion = 0;
            this.serverBalancedSnapshotVersion = null;
            // Starts true, so the first setter call made before both balanced versions exist turns
            // the flag false and notifies the listener with false.
            this.isBalanced = true;
        }

        /// <summary>
        /// Sets the client not balanced snapshot version.
        /// </summary>
        public ulong ClientNotBalancedSnapshotVersion
        {
            set
            {
                // Storing and recomputing share one lock, so concurrent setters cannot interleave
                // and listener calls follow the order of flag changes. The listener runs while the
                // lock is held.
                lock (this.locker)
                {
                    this.clientNotBalancedSnapshotVersion = value;
                    this.CompareAndRelayStateToUi();
                }
            }
        }

        /// <summary>
        /// Sets the client balanced snapshot version.
        /// </summary>
        public ulong ClientBalancedSnapshotVersion
        {
            set
            {
                lock (this.locker)
                {
                    this.clientBalancedSnapshotVersion = value;
                    this.CompareAndRelayStateToUi();
                }
            }
        }

        /// <summary>
        /// Sets the server not balanced snapshot version.
        /// </summary>
        public ulong ServerNotBalancedSnapshotVersion
        {
            set
            {
                lock (this.locker)
                {
                    this.serverNotBalancedSnapshotVersion = value;
                    this.CompareAndRelayStateToUi();
                }
            }
        }

        /// <summary>
        /// Sets the server balanced snapshot version.
        /// </summary>
        public ulong ServerBalancedSnapshotVersion
        {
            set
            {
                lock (this.locker)
                {
                    this.serverBalancedSnapshotVersion = value;
                    this.CompareAndRelayStateToUi();
                }
            }
        }

        private void CompareAndRelayStateToUi()
        {
            var oldIsBalanced = this.isBalanced;

            // Until both balanced versions exist no comparison is possible, so the state is
            // reported as not balanced.
            if (this.clientBalancedSnapshotVersion == null || this.serverBalancedSnapshotVersion == null)
            {
                this.isBalanced = false;
            }
            else
            {
                // Example: client not-balanced 5, client balanced 5, server not-balanced 4 and
                // server balanced 3 give false. Setting server balanced to 4 makes both
                // comparisons hold, so the listener gets true.
                this.isBalanced = this.clientBalancedSnapshotVersion >= this.clientNotBalancedSnapshotVersion
                                  && this.serverBalancedSnapshotVersion >= this.serverNotBalancedSnapshotVersion;
            }

            // Setter calls that leave the result unchanged produce no notification.
            if (this.isBalanced != oldIsBalanced)
            {
                this.balancedStateListener.BalancedStateChanged(this.isBalanced);
            }
        }
    }
}
