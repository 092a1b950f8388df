/*
 * Holds one node's archive metadata (a directory flag, a content etag, a Cdash64 string and a
 * size) as an immutable value. Each Set method returns the same instance when the value is
 * unchanged, and otherwise a clone with only that property replaced, so callers must keep the
 * returned object. The two factory methods chain these setters from a fresh default instance.
 * ToString renders all four fields as semicolon-terminated key:value pairs.
 */
using System;
using System.Text;
using JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive;

namespace JalneTia.PcSync.Logic.Sync.Core.Archive
{
    public class ArchiveData : IArchiveData
    {
        /// <summary>
        /// These defaults let the string setters call Equals on the current value without a null
        /// check.
        /// </summary>
        public ArchiveData()
        {
            IsDir = false;
            ContentEtag = string.Empty;
            Cdash64 = string.Empty;
            Size = 0;
        }

        public bool IsDir { get; private set; }

        public string ContentEtag { get; private set; }

        public string Cdash64 { get; private set; }

        public long Size { get; private set; }

        public static IArchiveData GetDirInstance()
        {
            // On a fresh instance only the IsDir change clones; the other setters find equal
            // values and return the same object.
            return new ArchiveData()
                .SetIsDir(true)
                .SetContentEtag(string.Empty)
                .SetCdash64(string.Empty)
                .SetSize(0);
        }

        public static IArchiveData GetFileInstance(string contentEtag, string cdash64, long size)
        {
            // For example, GetFileInstance with two empty strings and size 0 returns the fresh
            // instance unchanged, because no setter finds a difference.
            return new ArchiveData()
                .SetIsDir(false)
                .SetContentEtag(contentEtag)
                .SetCdash64(cdash64)
                .SetSize(size);
        }

        public IArchiveData SetIsDir(bool value)
        {
            if (IsDir == value)
            {
                return this;
            }

            // The receiver is never modified, so instances held elsewhere keep their values.
            var clone = Clone();
            clone.IsDir = value;
            return clone;
        }

        public IArchiveData SetContentEtag(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // string.Equals(string) is ordinal and case-sensitive, so "A" and "a" count as
            // different and produce a clone.
            if (ContentEtag.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.ContentEtag = value;
            return clone;
        }

        public IArchiveData SetCdash64(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (Cdash64.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.Cdash64 = value;
            return clone;
        }

        public IArchiveData SetSize(long value)
        {
            // Zero is allowed, and only negative sizes are rejected.
            if (value < 0)
            {
                throw new ArgumentException("file length must not be negative");
            }

            if (Size == value)
            {
                return this;
            }

            var clone = Clone();
            clone.Size = value;
            return clone;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("isdir:");
            // A directory instance renders as "isdir:t;cetag:;cdash64:;size:0;".
            sb.Append(IsDir ? "t" : "f");
            sb.Append(";");
            sb.Append("cetag:");
            sb.Append(ContentEtag);
            sb.Append(";");
            sb.Append("cdash64:");
            sb.Append(Cdash64);
            sb.Append(";");
            sb.Append("size:");
            sb.Append(Size);
            sb.Append(";");
            return sb.ToString();
        }

        private ArchiveData Clone()
        {
            // A shallow copy is enough because every field is a string or a value type.
            return (ArchiveData)MemberwiseClone();
        }
    }
}
