/*
 * Pairs Acquire, which reports success as a bool, with Release.
 */
namespace JalneTia.PcSync.Logic.Utilities.Contracts.Processes
{
    public interface IFileLocker
    {
        bool Acquire();
        void Release();
    }
}
