/*
 * Contract that accepts FileHttpClientProgress reports from the sync server access layer to track
 * file transfers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

namespace SmartDriveSync.Models
{
	public interface IFileTransferTracking
	{
		void TrackFileTransfer(FileHttpClientProgress progress);
	}
}
