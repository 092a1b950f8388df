/*
 * Creates a conflict helper bound to one child name inside a server directory node, together with
 * that directory's context.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Update.PathUpdater
{
    public interface IServerConflictsHelperFactory
    {
        IServerConflictsHelper Create(IContext dirContext, IServerScanNode dirNode,
                                      string childName);
    }
}
