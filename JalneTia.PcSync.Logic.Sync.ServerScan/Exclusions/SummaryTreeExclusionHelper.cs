using System;
using System.Linq;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

namespace JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions
{
    /// <summary>
    /// Unticks in the selective-sync folder tree the folders that the stored exclusion tree lists.
    /// </summary>
    public class SummaryTreeExclusionHelper
    {
        private readonly SummaryDirNode summaryRoot;

        public SummaryTreeExclusionHelper(SummaryDirNode summaryRoot)
        {
            if (summaryRoot == null)
            {
                throw new ArgumentNullException("summaryRoot");
            }

            this.summaryRoot = summaryRoot;
        }

        /// <summary>
        /// A null exclusion tree leaves every folder checked.
        /// </summary>
        public void AddExclusions(ExclusionDirNode exclusionRoot)
        {
            if (exclusionRoot != null)
            {
                AddExclusions(summaryRoot, exclusionRoot);
            }
        }

        /// <summary>
        /// Names are matched ignoring case, as the scan matches them. A listed leaf unticks its
        /// folder; a listed folder with children is walked further, and its state then follows its
        /// children: all ticked, all unticked, or null when mixed.
        /// </summary>
        private static void AddExclusions(SummaryDirNode summaryNode, ExclusionDirNode exclusionNode)
        {
            foreach (ExclusionDirNode exclusionChild in exclusionNode.Children)
            {
                SummaryDirNode summaryChild = summaryNode.Children.FirstOrDefault(
                    child => exclusionChild.MappedName.Equals(child.MappedName, StringComparison.OrdinalIgnoreCase));
                if (summaryChild == null)
                {
                    continue;
                }

                if (exclusionChild.IsLeaf)
                {
                    summaryChild.IsChecked = false;
                }
                else
                {
                    AddExclusions(summaryChild, exclusionChild);
                }
            }

            if (summaryNode.Children.Any())
            {
                bool? state = summaryNode.Children.First().IsChecked;
                summaryNode.IsChecked = summaryNode.Children.All(child => child.IsChecked == state) ? state : null;
            }
        }
    }
}
