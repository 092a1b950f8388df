/*
 * Named store files in one directory: find, check, delete, and load or save typed data by store
 * name; Save reports success as a bool.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface IMetaDataStore
    {
        string StoreWinDirPath { get; }

        string GetStoreWinFilePath(string storeName);

        bool StoreFileExists(string storeName);

        void TryToDeleteStoreFile(string storeName);

        T Load<T>(string name)
            where T : class;

        bool Save<T>(string name, T data)
            where T : class;
    }
}
