#region using

using System;



#endregion



namespace Updater
{
    /// <summary>
    /// Represents the local update info, that is:
    ///  - the local product version, for example "8.17.1.0"
    ///  - a id which has been randomly generated to fairly determine whether an update should be applied
    /// </summary>
    public interface ILocalUpdateInfo
    {
        /// <summary>
        /// Gets the local product version.
        /// </summary>
        /// <value>The version.</value>
        Version Version { get; }

        /// <summary>
        /// Gets the ID. Values between 0.0 and 1.0
        /// </summary>
        /// <value>The random ID.</value>
        double Id { get; }



        /// <summary>
        /// Creates the next random ID.
        /// </summary>
        void CreateNextId();
    }
}
