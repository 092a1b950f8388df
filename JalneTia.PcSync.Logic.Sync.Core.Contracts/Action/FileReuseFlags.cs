using System;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Action
{
    /// <summary>
    /// <para/>File reuse can increase client access performance:
    /// <para/> - read or write - use previously accessed fresh file contents from memory
    /// <para/> - write - copy out of memory instead of downloading or uploading
    /// </summary>
    [Flags]
    public enum FileReuseFlags
    {
        /// <summary>
        /// Each flag is a distinct bit, so values combine by OR; for example ClientSource |
        /// ServerDestination is 1 + 8 = 9.
        /// </summary>
        None              = 0,
        ClientSource      = 1,
        ClientDestination = 2,
        ServerSource      = 4,
        ServerDestination = 8
    }
}
