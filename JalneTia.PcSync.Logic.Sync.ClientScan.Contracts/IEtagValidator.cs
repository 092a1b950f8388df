/*
 * Decides whether an etag string is acceptable for the node at a given path.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts
{
    public interface IEtagValidator
    {
        bool ValidateEtag(NodePath nodePath, string etag);
    }
}
