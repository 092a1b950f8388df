/*
 * Tells the shell that a path, or a path and everything beneath it, changed.
 */
namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IFileSystemNotifier
    {
        void NotifyChange(string path);
        void NotifyChangeRecursive(string path);
    }
}
