/*
 * Pairs a stop reason code with the path it concerns.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    public class StopResult
    {
        private readonly StopResultCode resultCode;

        private readonly string path;

        public StopResult(StopResultCode resultCode, string path)
        {
            this.resultCode = resultCode;
            // A null path is stored as an empty string, so Path never returns null.
            this.path = path ?? string.Empty;
        }

        public StopResultCode ResultCode
        {
            get { return this.resultCode; }
        }

        public string Path
        {
            get { return this.path; }
        }
    }
}
