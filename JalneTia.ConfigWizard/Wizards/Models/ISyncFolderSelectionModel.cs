/*
 * Maps a selection-tree node to its exclusion directory node.
 */
namespace JalneTia.ConfigWizard.Wizards.Models
{
	using PcSync.Logic.Sync.ServerScan.Contracts.Exclusions;

	public interface ISyncFolderSelectionModel
	{
		ExclusionDirNode GetExclusionNode(ISyncFolderSelectionNode syncFolderSelectionNode);
	}
}
