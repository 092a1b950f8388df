using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node
{
    /// <summary>
    /// Immutable data of one server resource: every setter returns a new instance instead of
    /// changing this one. ResourceType holds the server's spelling: file, container or
    /// aliascontainer.
    /// </summary>
    public interface IServerScanData : IData
    {
        string Name { get; }

        string MetaEtag { get; }

        string ResourceId { get; }

        string ResourceType { get; }

        string ContentEtag { get; }

        string DownloadUri { get; }

        string ThumbnailUri { get; }

        Utc CreatedTime { get; }

        Utc LastModifiedTime { get; }

        long Size { get; }


        /// <summary>
        /// Hints from scanning: the node's own info, and its list of children, were read from the
        /// server; the node is left out of the sync.
        /// </summary>
        bool IsNodeInfoVerifiedHint { get; }

        bool IsChildInfoVerifiedHint { get; }

        bool IsExcludedHint { get; }


        IServerScanData SetName(string value);

        IServerScanData SetMetaEtag(string value);

        IServerScanData SetResourceType(string value);

        IServerScanData SetResourceId(string value);

        IServerScanData SetContentEtag(string value);

        IServerScanData SetDownloadUri(string value);

        IServerScanData SetThumbnailUri(string value);

        IServerScanData SetCreatedTime(Utc value);

        IServerScanData SetLastModifiedTime(Utc value);

        IServerScanData SetSize(long value);

        IServerScanData SetIsNodeInfoVerifiedHint(bool value);

        IServerScanData SetIsChildInfoVerifiedHint(bool value);

        IServerScanData SetIsExcludedHint(bool value);
    }
}
