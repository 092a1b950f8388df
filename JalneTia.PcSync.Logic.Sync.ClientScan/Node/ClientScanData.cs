/*
 * Holds one scanned file-system entry as an immutable value. Every Set method leaves the current
 * instance untouched and returns one of two things: the same instance when the new value equals
 * the old one, or a shallow memberwise clone carrying the change. The state hint and its three
 * error hints are always written together through SetHintsInternal. Moving to Undefined or
 * Inspected therefore clears the retry time, count and error type, while moving to Failed fills
 * them. Callers must keep the returned reference, because discarding it discards the change.
 */
using System;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Immutable.Node;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Node
{
    /// <summary>
    /// Implementation of <see cref="IClientScanData"/>.
    /// </summary>
    public class ClientScanData : IClientScanData
    {
        /// <summary>
        /// Starts with empty strings, Utc.Min times, a non-directory of size zero and the Undefined
        /// state with no error hints. The string properties therefore begin non-null, and because
        /// their setters reject null, Name.Equals, Etag.Equals and Cdash64.Equals always have an
        /// instance to call on.
        /// </summary>
        public ClientScanData()
        {
            Name = string.Empty;
            Etag = string.Empty;
            CreatedTime = Utc.Min;
            LastModifiedTime = Utc.Min;
            IsDir = false;
            Size = 0;
            Cdash64 = string.Empty;
            SetHintsInternal(ClientScanDataState.Undefined);
        }

        /// <see cref="IData.Key"/>
        public string Key
        {
            get
            {
                // The node key is the name, so two entries with the same Name share a key.
                return Name;
            }
        }

        /// <see cref="IData.IsContainer"/>
        public bool IsContainer
        {
            get
            {
                return IsDir;
            }
        }

        /// <see cref="IClientScanData.Name"/>
        public string Name { get; private set; }

        /// <see cref="IClientScanData.Etag"/>
        public string Etag { get; private set; }

        /// <see cref="IClientScanData.CreatedTime"/>
        public Utc CreatedTime { get; private set; }

        /// <see cref="IClientScanData.LastModifiedTime"/>
        public Utc LastModifiedTime { get; private set; }

        /// <see cref="IClientScanData.IsDir"/>
        public bool IsDir { get; private set; }

        /// <see cref="IClientScanData.Size"/>
        public long Size { get; private set; }

        /// <see cref="IClientScanData.Cdash64"/>
        public string Cdash64 { get; private set; }

        /// <see cref="IClientScanData.StateHint"/>
        public ClientScanDataState StateHint { get; private set; }

        /// <see cref="IClientScanData.ErrorRetryTimeHint"/>
        public Utc ErrorRetryTimeHint { get; private set; }

        /// <see cref="IClientScanData.ErrorRetryCountHint"/>
        public uint ErrorRetryCountHint { get; private set; }

        /// <see cref="IClientScanData.ErrorTypeHint"/>
        public string ErrorTypeHint { get; private set; }

        /// <see cref="IClientScanData.SetName"/>
        public IClientScanData SetName(string value)
        {
            if (null == value)
            {
                throw new ArgumentNullException("value");
            }

            // Uses ordinal string equality. An equal name returns this instance instead of
            // allocating a clone, so reference identity is kept when nothing changes.
            if (Name.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.Name = value;
            return clone;
        }

        /// <see cref="IClientScanData.SetEtag"/>
        public IClientScanData SetEtag(string value)
        {
            if (null == value)
            {
                throw new ArgumentNullException("value");
            }

            if (Etag.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.Etag = value;
            return clone;
        }

        /// <see cref="IClientScanData.SetCreatedTime"/>
        public IClientScanData SetCreatedTime(Utc value)
        {
            if (null == value)
            {
                throw new ArgumentNullException("value");
            }

            if (CreatedTime.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.CreatedTime = value;
            return clone;
        }

        /// <see cref="IClientScanData.SetLastModifiedTime"/>
        public IClientScanData SetLastModifiedTime(Utc value)
        {
            if (null == value)
            {
                throw new ArgumentNullException("value");
            }

            if (LastModifiedTime.Equals(value))
            {
                return this;
            }

            var clone = Clone();
            clone.LastModifiedTime = value;
            return clone;
        }

        /// <see cref="IClientScanData.SetIsDir"/>
        public IClientScanData SetIsDir(bool value)
        {
            if (IsDir == value)
            {
                return this;
            }

            var clone = Clone();
            clone.IsDir = value;
            return clone;
        }

        /// <see cref="IClientScanData.SetSize"/>
        public IClientScanData SetSize(long value)
        {
            // Zero is accepted and only a negative length throws. The throw happens before any
            // clone is made, so this instance stays as it was.
            if (0 > value)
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

        /// <see cref="IClientScanData.SetCdash64"/>
        public IClientScanData SetCdash64(string value)
        {
            if (null == value)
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

        /// <see cref="IClientScanData.SetToUndefined"/>
        public IClientScanData SetToUndefined()
        {
            // An equal state returns this instance. Otherwise the clone's hints are reset, which
            // also drops any retry time, count and error type left from an earlier failure.
            if (StateHint.Equals(ClientScanDataState.Undefined))
            {
                return this;
            }

            var clone = Clone();
            clone.SetHintsInternal(ClientScanDataState.Undefined);
            return clone;
        }

        /// <see cref="IClientScanData.SetToInspected"/>
        public IClientScanData SetToInspected()
        {
            if (StateHint.Equals(ClientScanDataState.Inspected))
            {
                return this;
            }

            var clone = Clone();
            clone.SetHintsInternal(ClientScanDataState.Inspected);
            return clone;
        }

        /// <see cref="IClientScanData.SetToFailed"/>
        public IClientScanData SetToFailed(Utc errorRetryTime, string errorType)
        {
            // Only the retry time is checked; a null errorType is stored as it is.
            if (null == errorRetryTime)
            {
                throw new ArgumentNullException("errorRetryTime");
            }

            // Unlike the other setters there is no equality shortcut. Each call clones and adds
            // one to the retry count carried over from this instance, so failing a fresh entry
            // twice gives counts 1 then 2, and a later SetToInspected or SetToUndefined brings it
            // back to 0.
            var clone = Clone();
            clone.SetHintsInternal(
                ClientScanDataState.Failed,
                errorRetryTime,
                ErrorRetryCountHint + 1,
                errorType);
            return clone;
        }

        /// <summary>
        /// MemberwiseClone copies field values, so the clone shares the same string and Utc
        /// references. It is changed only through private setters before being returned.
        /// </summary>
        private ClientScanData Clone()
        {
            return (ClientScanData)MemberwiseClone();
        }

        /// <summary>
        /// The defaults give the non-failed shape: a null retry time, a zero count and a null error
        /// type.
        /// </summary>
        private void SetHintsInternal(
            ClientScanDataState state,
            Utc errorRetryTime = null,
            uint errorRetryCount = 0,
            string errorType = null)
        {
            StateHint = state;
            ErrorRetryTimeHint = errorRetryTime;
            ErrorRetryCountHint = errorRetryCount;
            ErrorTypeHint = errorType;
        }
    }
}
