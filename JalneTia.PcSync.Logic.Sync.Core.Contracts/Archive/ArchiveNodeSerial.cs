/*
 * Data-contract shape of an archive node, with short member names in the serialized form.
 * ChildNodes holds the same type, so a whole tree serializes recursively from one root.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalneTia.PcSync.Logic.Sync.Core.Contracts.Archive
{
    [DataContract]
    public class ArchiveNodeSerial
    {
        [DataMember(Name = "mn")]
        public string MappedName { get; set; }
        [DataMember(Name = "cetag")]
        public string ContentEtag { get; set; }
        [DataMember(Name = "cdash64")]
        public string Cdash64 { get; set; }
        [DataMember(Name = "size")]
        public long Size { get; set; }
        [DataMember(Name = "zz")]
        public List<ArchiveNodeSerial> ChildNodes { get; set; }
    }
}
