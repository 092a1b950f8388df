/*
 * Contract with a single Update method that takes no input and returns nothing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Interfaces
{
	public interface IHashedAccountIdUpdater
	{
		void Update();
	}
}
