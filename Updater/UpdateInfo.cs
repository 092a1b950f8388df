using System.Collections.Generic;



namespace Updater
{
    /// <summary>
    /// Represents the infos of the update file
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInfo"/> class.
        /// </summary>
        /// <param name="rolloutId">The rollout identifier.</param>
        /// <param name="updateRules">The update rules.</param>
        public UpdateInfo(int rolloutId, IList<UpdateRule> updateRules)
        {
            // No validation here: updateRules may be null, and the downloader checks for that.
            // RolloutId is only ever compared for equality.
            RolloutId = rolloutId;
            UpdateRules = updateRules;
        }



        /// <summary>
        /// Gets the rollout id.
        /// </summary>
        /// <value>The id of the rollout.</value>
        public int RolloutId { get; private set; }

        /// <summary>
        /// Gets the list of update rules.
        /// </summary>
        /// <value>The update rules.</value>
        public IList<UpdateRule> UpdateRules { get; private set; }
    }
}
