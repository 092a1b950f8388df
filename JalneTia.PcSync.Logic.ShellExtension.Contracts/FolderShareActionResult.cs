/*
 * Plain result of a folder share action: a success flag, the share URI and name, and an exception.
 */
using System;

namespace JalneTia.PcSync.Logic.ShellExtension.Contracts
{
    public class FolderShareActionResult
    {
        public bool WasSuccessful { get; set; }
        public string ShareUri { get; set; }
        public string ShareName { get; set; }
        public Exception Exception { get; set; }
    }
}
