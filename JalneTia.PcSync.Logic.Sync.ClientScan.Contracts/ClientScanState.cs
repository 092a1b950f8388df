/*
 * Holds a read-only snapshot of scan progress: a dirty flag plus byte, file and directory totals.
 * This is the value handed to IClientScanStateListener.
 */
namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts
{
    public class ClientScanState
    {
        public ClientScanState(bool isDirty, long scannedBytes, long scannedFiles, long scannedDirectories)
        {
            IsDirty = isDirty;
            ScannedBytes = scannedBytes;
            ScannedFiles = scannedFiles;
            ScannedDirectories = scannedDirectories;
        }

        /// <summary>
        /// All four properties are set only by the constructor, so each change in state needs a new
        /// instance.
        /// </summary>
        public bool IsDirty { get; private set; }

        public long ScannedBytes { get; private set; }

        public long ScannedFiles { get; private set; }

        public long ScannedDirectories { get; private set; }

    }
}
