/*
 * Lazily yields replacement names, each no longer than maxLength, in four stages. First comes the
 * stem plus a counter in parentheses, then the stem plus a growing plain counter, then a single
 * digit and finally a single letter before the extension. The extension is everything from the
 * last dot on. The caller decides how many candidates to take.
 */
namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System.Collections.Generic;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// Implements IRenameCandidateGenerator.
    /// </summary>
    public class RenameCandidateGenerator : IRenameCandidateGenerator
    {
        /// <summary>
        /// Generates candidate names for renaming a name too long for Windows.
        /// </summary>
        /// <param name="oldName">the old (long) name</param>
        /// <param name="maxLength">the max. length</param>
        /// <returns>the enumerator over the candidates</returns>
        public IEnumerable<string> GetCandidates(string oldName, int maxLength)
        {
            var index = oldName.LastIndexOf(".", System.StringComparison.OrdinalIgnoreCase);

            string stem;
            string extension;

            // With no dot, the whole name is the stem and the extension is empty.
            if (index == -1)
            {
                stem = oldName;
                extension = string.Empty;
            }
            else
            {
                stem = oldName.Substring(0, index);
                extension = oldName.Substring(index);
            }

            // (2).txt
            for (int i = 1; ; ++i)
            {
                var part2 = string.Format("({0}){1}", i, extension);
                if (!stem.Equals(string.Empty))
                {
                    // insert space before ( if left part is not empty => for folders
                    part2 = " " + part2;
                }

                var newName = stem + part2;

                // Example with "report.txt" and maxLength 14: "report (1).txt" through "report
                // (9).txt" fit, but "report (10).txt" has 15 characters and ends this stage.
                if (newName.Length > maxLength)
                {
                    break;
                }

                yield return newName;
            }

            // long1.txt
            for (var i = 1; stem.Length > 0; )
            {
                var part2 = i + extension;

                var newName = stem + part2;
                if (newName.Length <= maxLength)
                {
                    yield return newName;
                    ++i;
                    continue;
                }

                // A candidate that is too long drops the stem's last character and retries the
                // same counter, which never resets. The loop ends once the stem is empty, so the
                // later stages work with an empty stem.
                stem = stem.Substring(0, stem.Length - 1);
            }

            // longx10.txt
            for (var c = '0'; c <= '9'; ++c)
            {
                var part2 = c + extension;

                var newName = stem + part2;
                if (newName.Length > maxLength)
                {
                    // Ends the whole enumeration, because with an empty stem every later candidate
                    // has this same length.
                    yield break;
                }

                yield return newName;
            }

            // longxA0.txt
            for (var c = 'A'; c <= 'Z'; ++c)
            {
                var part2 = c + extension;

                var newName = stem + part2;
                if (newName.Length > maxLength)
                {
                    yield break;
                }

                yield return newName;
            }
        }
    }
}
