/*
 * Exposes a node's archive values. Each setter returns an IArchiveData instead of void, so changes
 * are written as chained calls whose result is kept.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive
{
    public interface IArchiveData
    {
        bool IsDir { get; }
        string ContentEtag { get; }
        string Cdash64 { get; }
        long Size { get; }
        // modifier...
        IArchiveData SetIsDir(bool value);
        IArchiveData SetContentEtag(string value);
        IArchiveData SetCdash64(string value);
        IArchiveData SetSize(long value);
    }
}
