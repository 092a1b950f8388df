/*
 * A snapshot of one file transfer, passed to IFileHttpClientListener. It holds the transfer
 * direction, its state and its byte counts, and derives the fraction done from them. Its values
 * are set only in the constructor, through private setters.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts
{
    using System;

    public class FileHttpClientProgress
    {
        public enum TransferMode
        {
            Download,
            Upload
        }

        public enum TransferState
        {
            InProgress,
            Succeeded,
            Failed
        }


        public FileHttpClientProgress(string fileName, TransferMode mode, TransferState state, ulong totalBytes, ulong transmittedBytes)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("must not be null or empty", "fileName");
            }

            FileName = fileName;
            Mode = mode;
            State = state;
            TotalBytes = totalBytes;
            // Transmitted bytes are clamped to the total, so 150 of 100 is stored as 100. This
            // keeps RelativeProgress from ever exceeding 1.0.
            TransmittedBytes = transmittedBytes > TotalBytes ? TotalBytes : transmittedBytes;
        }


        public string FileName { get; private set; }
        public TransferMode Mode { get; private set; }
        public TransferState State { get; private set; }

        public ulong TotalBytes { get; private set; }
        public ulong TransmittedBytes { get; private set; }


        public double RelativeProgress
        {
            get
            {
                // This check guards the division below against a zero divisor.
                if (TotalBytes == 0)
                {
                    return 1.0; // we regard file with length 0 as completely transmitted
                }
                // For example, 25 of 200 bytes gives 0.125. The double casts avoid integer
                // division, which would yield 0 here.
                return (double)TransmittedBytes / (double)TotalBytes;
            }
        }
    }
}
