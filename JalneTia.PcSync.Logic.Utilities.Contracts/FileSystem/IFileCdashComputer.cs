/*
 * Computes a Cdash from a local file path, and the call can be cancelled.
 */
using System.Threading;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem
{
    public interface IFileCdashComputer
    {
        Cdash ComputeCdash(string localFilePath, CancellationToken cancellationToken);
    }
}
