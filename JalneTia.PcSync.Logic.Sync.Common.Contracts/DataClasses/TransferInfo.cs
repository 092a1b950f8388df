/*
 * A file count and a byte total, set once in the constructor; SyncProcessorState.Dump logs both as
 * totals.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    public class TransferInfo
    {
        public TransferInfo(int fileCount, long fileBytes)
        {
            this.FileCount = fileCount;
            this.FileBytes = fileBytes;
        }

        public int FileCount { get; private set; }

        public long FileBytes { get; private set; }
    }
}
