using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.TreeRepository
{
    /// <summary>
    /// Stored form of one server scan node. Short member names keep the stored tree small;
    /// renaming a Name value breaks reading trees already saved.
    /// </summary>
    [DataContract]
    public class ServerScanNodeSerial
    {
        [DataMember(Name = "n")]
        public string Name { get; set; }
        [DataMember(Name = "metag")]
        public string MetaEtag { get; set; }
        [DataMember(Name = "rt")]
        public string ResourceType { get; set; }
        [DataMember(Name = "rid")]
        public string ResourceId { get; set; }
        [DataMember(Name = "cetag")]
        public string ContentEtag { get; set; }
        [DataMember(Name = "ct")]
        public string UtcCreated { get; set; }
        [DataMember(Name = "mt")]
        public string UtcLastModified { get; set; }
        [DataMember(Name = "size")]
        public long Size { get; set; }
        [DataMember(Name = "nv")]
        public int IsNodeInfoVerifiedHint { get; set; }
        [DataMember(Name = "cv")]
        public int IsChildInfoVerifiedHint { get; set; }
        /// <summary>
        /// Set for containers only, empty when they have no children.
        /// </summary>
        [DataMember(Name = "zz")]
        public List<ServerScanNodeSerial> ChildNodes { get; set; }
    }
}
