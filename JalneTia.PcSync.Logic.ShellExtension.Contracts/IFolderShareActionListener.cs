/*
 * Callback that receives the result after a folder share action runs.
 */
namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public interface IFolderShareActionListener
    {
        void FolderShareActionExecuted(FolderShareActionResult result);
    }
}
