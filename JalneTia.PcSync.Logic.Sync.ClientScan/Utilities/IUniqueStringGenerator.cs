namespace JalneTia.PcSync.Logic.Sync.ClientScan.Utilities
{
    /// <summary>
    /// Utility to generate unique strings similar to <c>Guid.NewGuid().ToString()</c>.
    /// </summary>
    public interface IUniqueStringGenerator
    {
        /// <summary>
        /// Generates a unique string.
        /// </summary>
        string GetNext();
    }
}
