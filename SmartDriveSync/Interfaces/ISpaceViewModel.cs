/*
 * Contract for the storage space page: quota and info texts, used and available amounts as doubles
 * with a brush for the display, a buy-more-space link, and RefreshUserInfo.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SmartDriveSync.Interfaces
{
	public interface ISpaceViewModel
	{
		string SpaceInfo { get; }
		string StorageQuota { get; }
		string LinkTextMoreSpace { get; }
		string BuyMoreSpaceUrl { get; }

		ICommand CommandBuyMoreSpace { get; }

		double SpaceUsed { get; set; }
		double SpaceAvailable { get; set; }
		Brush SpaceBrush { get; set; }
		Visibility SpaceVisibility { get; }

		void RefreshUserInfo();
	}
}
