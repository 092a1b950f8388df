/*
 * Contract for sharing a Resource under a given name, removing its share, reading its share URI
 * and checking whether it is shared, each under an IContext.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    public interface IShareOperations
    {
        string ShareResource(IContext context, Resource resource, string resourceName);

        void RemoveResourceShare(IContext context, Resource resource);

        string GetShareUri(IContext context, Resource resource);

        bool IsResourceShared(IContext context, Resource resource);
    }
}
