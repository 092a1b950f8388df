/*
 * Accepts every resource path except a Container path that contains a slash, so container names
 * must be a single segment; for example "a/b" as a Container returns false.
 */
using System;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    public class ResourcePathValidator : IResourcePathValidator
    {
        public bool Validate(string resourcePath, ResourceType resourceType)
        {
            var isValid = true;

            if (resourceType == ResourceType.Container && resourcePath.Contains("/"))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
