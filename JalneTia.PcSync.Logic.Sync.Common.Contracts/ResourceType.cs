/*
 * Kinds of resource: file, container, or alias container.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public enum ResourceType
    {
        File,

        Container,

        Aliascontainer
    }
}
