/*
 * Returns a fresh random GUID as a hyphenated string per call.
 */
using System;

namespace JalneTia.PcSync.Logic.Sync.ClientScan.Utilities
{
    public class UniqueStringGenerator : IUniqueStringGenerator
    {
        public string GetNext()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
