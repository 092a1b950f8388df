/*
 * Contract that answers true or false for a path checked against a ResourceType.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    public interface IResourcePathValidator
    {
        bool Validate(string resourcePath, ResourceType resourceType);
    }
}
