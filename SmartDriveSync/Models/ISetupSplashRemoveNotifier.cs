/*
 * Contract with one Notify call that takes the product name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Models
{
	public interface ISetupSplashRemoveNotifier
	{
		void Notify(string productName);
	}
}
