/*
 * Implements the storage view model interface with constant values: used and available amounts, a
 * brush, visibility, and German captions. The setters discard what is assigned, and
 * RefreshUserInfo does nothing, so every read gives the same result.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SmartDriveSync.Interfaces;

namespace SmartDriveSync.ViewModels
{
    public class SpaceDesignViewModel : ISpaceViewModel
    {

        public string StorageQuota
        {
            get { return "Speicherplatz"; }
        }

        public string LinkTextMoreSpace
        {
            get { return "Speicherplatz erweitern"; }
        }

        public string BuyMoreSpaceUrl
        {
            get { return "Buy more space url"; }
        }

        public ICommand CommandBuyMoreSpace
        {
            get
            {
                // Every get returns a new command with a null action.
                return new SimpleCommand(null);
            }
        }

        public double SpaceUsed
        {
            get { return 67.5; }
            // The setter discards the value, so the getter always returns 67.5, even under two-way
            // binding.
            set {}
        }

        public double SpaceAvailable
        {
            get { return 2000; }
            set {}
        }

        public Brush SpaceBrush
        {
            get { return Brushes.Chartreuse; }
            set {}
        }

        public Visibility SpaceVisibility
        {
            get { return Visibility.Visible; }
        }

        public string SpaceInfo
        {
            // The pieces join into one fixed sentence. It is not computed from SpaceUsed or
            // SpaceAvailable.
            get { return "171"+" MB "+"von"+" 1"+" GB "+"belegt"; }
		}

        #region ISpaceViewModel implementation
        public void RefreshUserInfo()
        {
        }

		#endregion

	}
}
