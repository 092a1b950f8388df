#region using

#endregion



namespace Updater
{
    /// <summary>
    /// Provides operations to install updates
    /// </summary>
    public interface ISilentUpdateInstaller
    {
        /// <summary>
        /// Checks whether an update is available and starts the update process if possible.
        /// </summary>
        /// <returns>Returns true if an update process was started and the current process should terminate;
        /// otherwise false</returns>
        bool StartUpdateProcessIfRequired();
    }
}
