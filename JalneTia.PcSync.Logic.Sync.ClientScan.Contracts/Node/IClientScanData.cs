/*
 * Describes the per-node data of a client scan: file metadata (name, etag, times, size, directory
 * flag) plus hints about inspection state and error retries. Every setter returns an
 * IClientScanData, so callers should keep the returned value and make further changes on it.
 */
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node
{
    /// <summary>
    /// Undefined is 0, so a default-initialized ClientScanDataState reads as Undefined.
    /// </summary>
    public enum ClientScanDataState
    {
        Undefined = 0,
        Inspected = 1,
        Failed = 2
    }

    public interface IClientScanData : IData
    {
        string Name { get; }

        string Etag { get; }

        Utc CreatedTime { get; }

        Utc LastModifiedTime { get; }

        bool IsDir { get; }

        long Size { get; }

        string Cdash64 { get; }


        ClientScanDataState StateHint { get; }

        Utc ErrorRetryTimeHint { get; }

        uint ErrorRetryCountHint { get; }

        string ErrorTypeHint { get; }


        IClientScanData SetName(string value);

        IClientScanData SetEtag(string value);

        IClientScanData SetCreatedTime(Utc value);

        IClientScanData SetLastModifiedTime(Utc value);

        IClientScanData SetIsDir(bool value);

        IClientScanData SetSize(long value);

        IClientScanData SetCdash64(string value);


        IClientScanData SetToUndefined();

        IClientScanData SetToInspected();

        /// <summary>
        /// Only this method takes a retry time and an error type. The retry count has no setter in
        /// this interface.
        /// </summary>
        IClientScanData SetToFailed(Utc errorRetryTime, string errorType);
    }
}
