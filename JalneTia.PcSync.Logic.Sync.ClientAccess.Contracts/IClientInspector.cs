using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts
{
    /// <summary>
    /// Read-only view of the client side of a cloud path. Directory inspection returns only
    /// folders, so files under a subtree need separate InspectFile calls.
    /// </summary>
    public interface IClientInspector
    {
        /// <summary>
        /// Get client-part information about a cloud-side node.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="path">cloud path</param>
        /// <returns>client-part information about a subtree of the cloud. Returned tree will only contain
        /// Directories (no files).</returns>
        IClientScanNode InspectDirectory(IContext context, NodePath path);

        /// <summary>
        /// Get client-part information about a cloud-side node.
        /// </summary>
        /// <param name="context">cancellation token, logging info and other context</param>
        /// <param name="path">cloud path</param>
        /// <returns>client-part information about a file.</returns>
        IClientScanNode InspectFile(IContext context, NodePath path);
    }
}
