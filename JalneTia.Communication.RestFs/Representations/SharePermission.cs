using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// What a share's guest may do; the default is reading. Written by name, e.g. "read".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), true)]
    public enum SharePermission
    {
        Read
    }
}
