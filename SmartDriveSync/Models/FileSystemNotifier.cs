namespace SmartDriveSync.Models
{
    using JalneTia.PcSync.Logic.ShellExtension.Contracts;
    using JalneTia.PcSync.Logic.Utilities.NativeMethods;

    /// <summary>
    /// Realisation of the <see cref="IFileSystemNotifier"/> service.
    /// </summary>
    public class FileSystemNotifier : IFileSystemNotifier
    {
        /// <summary>
        /// Sends a event to the operating system.
        /// </summary>
        /// <param name="path">The notification target path.</param>
        public void NotifyChange(string path)
        {
            // This class only puts NativeMethods behind IFileSystemNotifier. The path is passed
            // through unchanged.
            NativeMethods.NotifyChange(path);
        }

        /// <summary>
        /// Sends a event to the operating system. This call is recursively for all known child elements of the target directory.
        /// </summary>
        /// <param name="path">The notification target path.</param>
        public void NotifyChangeRecursive(string path)
        {
            // Walking the child elements happens inside NativeMethods, not here.
            NativeMethods.NotifyChangeRecursive(path);
        }
    }
}
