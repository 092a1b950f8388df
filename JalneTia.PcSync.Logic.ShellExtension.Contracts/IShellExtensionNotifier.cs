/*
 * Asks the shell extension to refresh its directory list.
 */
namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IShellExtensionNotifier
    {
        void NotifyRefreshDirectoryList();
    }
}
