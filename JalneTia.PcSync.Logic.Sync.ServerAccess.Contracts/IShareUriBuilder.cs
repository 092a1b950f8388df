/*
 * Contract that maps one share URI string to another built string.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    public interface IShareUriBuilder
    {
        string Build(string shareUri);
    }
}
