namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Core.Contracts;

    /// <summary>
    /// Implements IBalancedStateListener.
    /// </summary>
    public class BalancedStateAdapter : IBalancedStateListener
    {
        private readonly ISyncProcessorStateController syncProcessorStateController;

        /// <summary>
        /// Initializes a new instance of the <see cref="BalancedStateAdapter"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// syncProcessorStateController must not be null
        /// </exception>
        /// <param name="syncProcessorStateController">
        /// The sync processor state controller.
        /// </param>
        public BalancedStateAdapter(ISyncProcessorStateController syncProcessorStateController)
        {
            if (syncProcessorStateController == null)
            {
                throw new ArgumentNullException("syncProcessorStateController");
            }

            // Each change is passed straight to the controller with no filtering;
            // BalancedStateController only calls this when the value actually changes.
            this.syncProcessorStateController = syncProcessorStateController;
        }

        /// <summary>
        /// Occurs when the balanced state has changed
        /// </summary>
        /// <param name="newValue">The new balanced state</param>
        public void BalancedStateChanged(bool newValue)
        {
            this.syncProcessorStateController.ChangeBalancedState(newValue);
        }
    }
}
