/*
 * Identifies the item an operation concerns by its path and resource id.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface IContext
    {
        string Path { get; }

        string ResourceId { get; }
    }
}
