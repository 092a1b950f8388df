/*
 * Contract that looks up one server Resource under an IContext and returns it as an
 * IServerScanNode. One overload also takes a meta ETag string, and a separate method targets file
 * resources for download data.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

    public interface IServerInspector
    {
        //--------------------------------------------------------------
        IServerScanNode InspectResource(IContext context, Resource resource);

        //--------------------------------------------------------------
        IServerScanNode InspectResource(IContext context, Resource resource, string resourceMetaETag);

        //--------------------------------------------------------------
        IServerScanNode InspectFileResourceForDownloadData(IContext context, Resource resource);
    }
}
