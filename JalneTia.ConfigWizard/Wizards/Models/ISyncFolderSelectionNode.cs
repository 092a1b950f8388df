/*
 * Describes one node of a checkbox tree: parent and child links, display texts, byte counts given
 * as strings, a nullable check state, and visibility flags. Callers can set the check state with
 * or without updating children and parent.
 */
namespace JalneTia.ConfigWizard.Wizards.Models
{
	using System.Collections.ObjectModel;
	using System.Windows;

	public interface ISyncFolderSelectionNode
	{
		string MappedName
		{
			get;
		}

		string DisplayName
		{
			get;
		}

		string BytesCount
		{
			get;
		}

		string BytesCountCumulated
		{
			get;
		}

		ISyncFolderSelectionNode Parent
		{
			get;
		}

		ObservableCollection<ISyncFolderSelectionNode> Children
		{
			get;
		}

		Visibility CheckBoxVisiblity
		{
			get;
		}

		bool? IsChecked
		{
			get;
			set;
		}

		bool IsExpanded
		{
			get;
		}

		Visibility IsVisible
		{
			get;
		}

		void SetIsChecked(bool? value, bool updateChildren, bool updateParent);

		void VerifyCheckState();
	}
}
