using System.Linq;
using JalneTia.ConfigWizard.Wizards.Models;
using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;
using JalneTia.PcSync.Logic.Sync.ServerScan.Exclusions;
using Xunit;

namespace Tests.ConfigWizard
{
    public class FolderTreeTests
    {
        private static string Excluded(ExclusionDirNode node, string path = "")
        {
            return node == null ? null : string.Join(",", node.Children.Select(child => path + child.MappedName + (child.IsLeaf ? string.Empty : "(" + Excluded(child) + ")")));
        }

        /// <summary>
        /// The selective sync page's tree from the analysis' folders, with the saved exclusion of
        /// music unticked. Unticking a folder unticks its subfolders, and the parent whose
        /// subfolders are all unticked is mixed (its own files stay synced); ticking one
        /// subfolder makes its folder mixed, ticking the folder ticks them all. The exclusion tree
        /// lists what is unticked, below the mixed folders; with everything ticked it is null.
        /// </summary>
        [Fact]
        public void TickingFoldersGivesTheExclusionTree()
        {
            var root = new SummaryDirNode(string.Empty, 0);
            var docs = new SummaryDirNode("docs", 0);
            docs.AddChild(new SummaryDirNode("a", 0));
            docs.AddChild(new SummaryDirNode("b", 0));
            root.AddChild(docs);
            root.AddChild(new SummaryDirNode("music", 0));
            var saved = new ExclusionDirNode(string.Empty);
            saved.AddChild(new ExclusionDirNode("music"));
            new SummaryTreeExclusionHelper(root).AddExclusions(saved);

            var tree = new SyncFolderSelectionNode(root, "SmartDrive");
            var model = new SyncFolderSelectionModel();
            ISyncFolderSelectionNode folder = tree.Children[0], music = tree.Children[1];
            Assert.Equal(new bool?[] { null, true, true, false }, new[] { tree.IsChecked, folder.IsChecked, folder.Children[1].IsChecked, music.IsChecked });
            Assert.Equal("music", Excluded(model.GetExclusionNode(tree)));

            folder.IsChecked = false;
            Assert.Equal(new bool?[] { null, false, false }, new[] { tree.IsChecked, folder.Children[0].IsChecked, folder.Children[1].IsChecked });
            Assert.Equal("docs,music", Excluded(model.GetExclusionNode(tree)));

            folder.Children[0].IsChecked = true;
            Assert.Null(folder.IsChecked);
            Assert.Equal("docs(b),music", Excluded(model.GetExclusionNode(tree)));

            folder.IsChecked = true;
            music.IsChecked = true;
            Assert.Equal(new bool?[] { true, true, true }, new[] { tree.IsChecked, folder.Children[0].IsChecked, folder.Children[1].IsChecked });
            Assert.Null(model.GetExclusionNode(tree));
        }
    }
}
