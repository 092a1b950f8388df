namespace UsageInfo
{
    /// <summary>
    /// Provides an interface for tracking usages of this program.
    /// Component is imported by the usage tracking core.
    /// </summary>
    public interface ITrackingSender
    {
        /// <summary>
        /// Sends a tracking event via the port.
        /// </summary>
        /// <param name="url">The url to track.</param>
        void SendRequest(string url);
    }
}
