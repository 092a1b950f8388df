/*
 * Contract with a single method for opening the sync folder.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Interfaces
{
	public interface IExplorerTool
	{
		void OpenSyncFolder();
	}
}
