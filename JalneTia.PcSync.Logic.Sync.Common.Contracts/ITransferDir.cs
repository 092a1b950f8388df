/*
 * Staging directory: copies source files in, gives the transfer path for a file name, and cleans
 * the directory up.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface ITransferDir
    {
        string CopyToTransferDir(string sourceFilePath);

        string GetTransferFilePath(string sourceFileName);

        void CleanupTransferDir();
    }
}
