/*
 * Turns a tri-state folder selection tree into a tree of ExclusionDirNode objects that lists the
 * folders left out of syncing. A fully checked root yields null. Otherwise an empty-named root
 * node is filled by a recursive walk that adds a node for each unchecked or partly checked child
 * and descends through the partly checked ones.
 */
using System.Linq;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

namespace JalneTia.ConfigWizard.Wizards.Models
{
    public class SyncFolderSelectionModel : ISyncFolderSelectionModel
    {
        #region public methods

        /// <summary>
        /// Returns null when nothing is excluded, otherwise a root node whose children mirror the
        /// excluded or partly excluded folders.
        /// </summary>
        public ExclusionDirNode GetExclusionNode(ISyncFolderSelectionNode syncFolderSelectionNode)
        {
            if (syncFolderSelectionNode.IsChecked.HasValue)
            {
                if (syncFolderSelectionNode.IsChecked.Value)
                {
                    return null;
                }

                // An explicitly unchecked root is switched to checked before the walk.
                syncFolderSelectionNode.SetIsChecked(true, false, false);
            }

            var exclusionNode = new ExclusionDirNode(string.Empty);
            this.CreateExclusionNode(syncFolderSelectionNode, exclusionNode);

            return exclusionNode;
        }
        #endregion

        #region private method
        private void CreateExclusionNode(ISyncFolderSelectionNode syncFolderSelectionNode, ExclusionDirNode exclusionDirNode)
        {
            // An explicitly unchecked node is excluded as a whole, so it stays a leaf and none of
            // its children are listed.
            if (syncFolderSelectionNode.IsChecked.HasValue && syncFolderSelectionNode.IsChecked.Value == false)
            {
                return;
            }

            // Checked children are skipped because they are synced; null means partly checked, so
            // that child gets a node and is walked further.
            foreach (var child in syncFolderSelectionNode.Children.Where(child => child.IsChecked == null || child.IsChecked.Value == false))
            {
                var node = new ExclusionDirNode(child.MappedName);

                exclusionDirNode.AddChild(node);
                this.CreateExclusionNode(child, node);
            }
        }
        #endregion
    }
}
