/*
 * Produces alternative names for oldName, given a maximum length.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    using System.Collections.Generic;

    public interface IRenameCandidateGenerator
    {
        IEnumerable<string> GetCandidates(string oldName, int maxLength);
    }
}
