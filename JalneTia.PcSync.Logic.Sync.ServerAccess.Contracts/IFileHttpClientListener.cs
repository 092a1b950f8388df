/*
 * Callback contract that receives each new FileHttpClientProgress snapshot.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    public interface IFileHttpClientListener
    {
        void FileHttpClientProgressChanged(FileHttpClientProgress newProgress);
    }
}
