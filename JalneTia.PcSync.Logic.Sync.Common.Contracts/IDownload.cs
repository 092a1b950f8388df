/*
 * Download staging: an area returns one file item per content etag, and each item holds its data,
 * a temporary data path and a Cdash64 value.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface IDownloadArea
    {
        IDownloadFileItem GetFileItem(string contentEtag);

        void ClearAll();
    }

    public interface IDownloadFileItem
    {
        bool HasData();

        string GetTempDataPath();

        void SetDataFromTempData();

        string GetDataPath();

        bool HasCdash64();

        void SetCdash64(string cdash64);

        string GetCdash64();

        void Clear();
    }
}
