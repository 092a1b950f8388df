/*
 * Minimal node payload: a key and whether it is a container.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node
{
    public interface IData
    {
        string Key { get; }

        bool IsContainer { get; }
    }
}
