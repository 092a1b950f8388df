/*
 * Newtonsoft.Json fills these classes from the server's user info answer by the names in
 * JsonProperty, so the JSON path quotas.contentSize.max lands in Quotas.ContentSize.Max.
 */
using Newtonsoft.Json;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The account's storage: used and maximum bytes, and the largest file it takes.
    /// </summary>
    public class UserInfoWrapper
    {
        [JsonProperty("quotas")]
        public UserInfoQuotas Quotas { get; set; }

        [JsonProperty("limits")]
        public UserInfoLimits Limits { get; set; }
    }

    public class UserInfoQuotas
    {
        [JsonProperty("contentSize")]
        public UserInfoContentSize ContentSize { get; set; }
    }

    public class UserInfoContentSize
    {
        /// <summary>
        /// A key missing from the answer leaves its property at the default: null for the nested
        /// objects, zero for the sizes.
        /// </summary>
        [JsonProperty("current")]
        public ulong Current { get; set; }

        [JsonProperty("max")]
        public ulong Max { get; set; }
    }

    public class UserInfoLimits
    {
        [JsonProperty("fileSize")]
        public ulong FileSize { get; set; }
    }
}
