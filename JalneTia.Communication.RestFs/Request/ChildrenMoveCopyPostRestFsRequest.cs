/*
 * RestFsRequest holding a list of resource strings; the list starts empty and, with a private
 * setter, is filled in place.
 */
using System.Collections.Generic;

namespace JalneTia.Communication.RestFs.Request
{
    public class ChildrenMoveCopyPostRestFsRequest : RestFsRequest
    {
        public ChildrenMoveCopyPostRestFsRequest()
        {
            ResourceList = new List<string>();
        }

        public List<string> ResourceList { get; private set; }
    }
}
