/*
 * Computes the MD5 hash of a local file and returns it as raw bytes, as Base64 text or as hex
 * text, and each call takes a cancellation token.
 */
using System.Threading;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem
{
    public interface IFileMd5Computer
    {
        byte[] ComputeToBytes(string localFilePath, CancellationToken cancellationToken);

        string ComputeToBase64(string localFilePath, CancellationToken cancellationToken);

        string ComputeToHex(string localFilePath, CancellationToken cancellationToken);
    }
}
