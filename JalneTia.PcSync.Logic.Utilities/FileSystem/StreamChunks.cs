namespace JalneTia.PcSync.Logic.Utilities.FileSystem
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading;

    /// <summary>
    /// Reads a stream chunk by chunk, checking the token between chunks.
    /// </summary>
    internal static class StreamChunks
    {
        /// <summary>
        /// Same size as the upload buffer, below the large-object heap threshold.
        /// </summary>
        private const int ChunkSize = 81920;

        internal static void ForEach(Stream stream, Action<byte[], int> handleChunk, CancellationToken cancellationToken)
        {
            var buffer = new byte[ChunkSize];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Checked after a non-empty read. An empty stream returns normally even when
                // cancellation is already requested.
                cancellationToken.ThrowIfCancellationRequested();
                // The handler gets the shared buffer. Only the first count bytes are valid, and
                // the next read overwrites them.
                handleChunk(buffer, count);
            }
        }

        /// <summary>
        /// The hash of the whole file's content.
        /// </summary>
        internal static byte[] ComputeFileHash(HashAlgorithm algorithm, string localFilePath, CancellationToken cancellationToken)
        {
            // Takes ownership of the algorithm and disposes it along with the file stream.
            using (algorithm)
            using (var stream = File.OpenRead(localFilePath))
            {
                ForEach(stream, (buffer, count) => algorithm.TransformBlock(buffer, 0, count, null, 0), cancellationToken);
                // The empty final block closes the hash. Hash is readable only after this call,
                // and an empty file yields the hash of zero bytes.
                algorithm.TransformFinalBlock(new byte[0], 0, 0);
                return algorithm.Hash;
            }
        }
    }
}
