/*
 * Holds the metadata of one scanned server entry as a copy-on-write value. Each Set method returns
 * the same instance when the value is unchanged, and otherwise returns a member-wise copy with
 * that one field replaced, so callers must keep the returned object. A new instance starts with
 * empty strings, Utc.Min times, zero size and every hint false. Key is the name, and any resource
 * type other than exactly "file" makes the entry a container.
 */
using System;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Node
{
    public class ServerScanData : IServerScanData, IData
    {
        /// <summary>
        /// Strings start empty rather than null because Name, MetaEtag, ResourceType, ResourceId
        /// and ContentEtag are compared with instance Equals in their setters, and a null field
        /// would throw there.
        /// </summary>
        public ServerScanData()
        {
            Name = string.Empty;
            MetaEtag = string.Empty;
            ResourceType = string.Empty;
            ResourceId = string.Empty;
            DownloadUri = string.Empty;
            ThumbnailUri = string.Empty;
            ContentEtag = string.Empty;
            CreatedTime = Utc.Min;
            LastModifiedTime = Utc.Min;
            Size = 0;
            IsNodeInfoVerifiedHint = false;
            IsChildInfoVerifiedHint = false;
            IsExcludedHint = false;
        }

        public string Key
        {
            get
            {
                return Name;
            }
        }

        public bool IsContainer
        {
            get
            {
                // The comparison is ordinal and case-sensitive. A fresh instance has an empty
                // ResourceType, so it reports true until SetResourceType("file") is called, and
                // "File" also counts as a container.
                return !this.ResourceType.Equals("file");
            }
        }

        public string Name { get; private set; }

        public string MetaEtag { get; private set; }

        public string ResourceId { get; private set; }

        public string ResourceType { get; private set; }

        public string ContentEtag { get; private set; }

        public string DownloadUri { get; private set; }

        public string ThumbnailUri { get; private set; }

        public Utc CreatedTime { get; private set; }

        public Utc LastModifiedTime { get; private set; }

        public long Size { get; private set; }

        public bool IsNodeInfoVerifiedHint { get; private set; }

        public bool IsChildInfoVerifiedHint { get; private set; }

        public bool IsExcludedHint { get; private set; }

        public IServerScanData SetName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Returning this on an equal value avoids a copy and keeps reference identity. For
            // example, SetName("a") on a node already named "a" hands back the same object.
            if (this.Name.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.Name = value;

            return data;
        }

        public IServerScanData SetMetaEtag(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (this.MetaEtag.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.MetaEtag = value;

            return data;
        }

        public IServerScanData SetResourceType(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (this.ResourceType.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.ResourceType = value;

            return data;
        }

        public IServerScanData SetResourceId(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (this.ResourceId.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.ResourceId = value;

            return data;
        }

        public IServerScanData SetContentEtag(string value)
        {
            // Unlike the other string setters, null is turned into an empty string here instead of
            // throwing.
            if (value == null)
            {
                value = string.Empty;
            }

            if (this.ContentEtag.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.ContentEtag = value;

            return data;
        }

        public IServerScanData SetDownloadUri(string value)
        {
            // This setter uses == with no null check, so null is accepted and stored; the same
            // holds for SetThumbnailUri.
            if (this.DownloadUri == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.DownloadUri = value;

            return data;
        }

        public IServerScanData SetThumbnailUri(string value)
        {
            if (this.ThumbnailUri == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.ThumbnailUri = value;

            return data;
        }

        public IServerScanData SetCreatedTime(Utc value)
        {
            // The cast to object forces a plain reference null check, bypassing any == operator
            // that Utc may define.
            if ((object)value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (this.CreatedTime.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.CreatedTime = value;

            return data;
        }

        public IServerScanData SetLastModifiedTime(Utc value)
        {
            if ((object)value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (this.LastModifiedTime.Equals(value))
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.LastModifiedTime = value;

            return data;
        }

        public IServerScanData SetSize(long value)
        {
            // Only negative values are rejected; zero is a valid size and is also the default.
            if (value < 0)
            {
                throw new ArgumentException("file length must not be negative");
            }

            if (this.Size == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.Size = value;

            return data;
        }

        public IServerScanData SetIsNodeInfoVerifiedHint(bool value)
        {
            if (this.IsNodeInfoVerifiedHint == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.IsNodeInfoVerifiedHint = value;

            return data;
        }

        public IServerScanData SetIsChildInfoVerifiedHint(bool value)
        {
            if (this.IsChildInfoVerifiedHint == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.IsChildInfoVerifiedHint = value;

            return data;
        }

        public IServerScanData SetIsExcludedHint(bool value)
        {
            if (this.IsExcludedHint == value)
            {
                return this;
            }

            ServerScanData data = this.Clone();
            data.IsExcludedHint = value;

            return data;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so reference-typed fields in the copy point to the
        /// same objects as in the original.
        /// </summary>
        private ServerScanData Clone()
        {
            return (ServerScanData)this.MemberwiseClone();
        }
    }
}
