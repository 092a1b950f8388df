/*
 * Adds to the base request a list of share entries, created empty so callers only add to it.
 */
using System.Collections.Generic;

namespace JalneTia.Communication.RestFs.Request
{
    public class SharePostRestFsRequest : RestFsRequest
    {
        public SharePostRestFsRequest()
        {
            ResourceList = new List<ResourceShareDataForPost>();
        }

        public List<ResourceShareDataForPost> ResourceList { get; private set; }
    }
}
