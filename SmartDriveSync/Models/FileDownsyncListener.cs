/*
 * Gathers notifications about files that sync has downloaded and shows one summary balloon once
 * they stop arriving. Each FileDownsynced call restarts a 10-second DispatcherTimer and, under a
 * lock, records the latest info and counts it as added or replaced. When the timer finally ticks,
 * the counts and info are snapshotted into a FileDownsyncListenerHelper and reset. The helper's
 * title and body are then shown with the branded icon, so a burst of downloads produces a single
 * balloon.
 */
using NLog;
using SharedCode.Interfaces;
using System;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;
using Hardcodet.Wpf.TaskbarNotification;
using SmartDriveSync.Interfaces;
using System.Windows.Threading;
using System.Drawing;

namespace SmartDriveSync.Models
{
    public class FileDownsyncListener : IFileDownsyncListener, IFileDownsyncController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBalloonViewModel balloonViewModel;
        private readonly IBranding branding;

        /// <summary>
        /// Guards addedCount, replacedCount and latestInfo, which FileDownsynced writes and the
        /// tick handler reads and resets.
        /// </summary>
        private readonly object locker;
        private readonly DispatcherTimer dispatcherTimer;
        private readonly Icon customIcon;

        private ulong addedCount;
        private ulong replacedCount;
        private FileDownsyncInfo latestInfo;

        public FileDownsyncListener(IBalloonViewModel balloonViewModel, IBranding branding)
        {
            if (balloonViewModel == null)
            {
                throw new ArgumentNullException("balloonViewModel");
            }

            if (branding == null)
            {
                throw new ArgumentNullException("branding");
            }

            this.balloonViewModel = balloonViewModel;
            this.branding = branding;

            locker = new object();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += this.DispatcherTimerTick;
            dispatcherTimer.Interval = TimeSpan.FromSeconds(10);

            // The branded icon is rescaled to 16x16 pixels for the balloon.
            customIcon = new Icon(this.branding.GetBrandingValue<Icon>("SmartDriveSync"), new Size(16, 16));

            addedCount = 0;
            replacedCount = 0;
        }

        public void Stop()
        {
            // The Tick handler is detached only when the timer is running; if the timer is idle,
            // the handler stays subscribed.
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
                dispatcherTimer.Tick -= this.DispatcherTimerTick;
            }
        }

        public void FileDownsynced(FileDownsyncInfo info)
        {
            // Stopping and starting again restarts the full interval, so the balloon waits for 10
            // quiet seconds. Downloads at 0, 4 and 9 seconds produce one balloon at about 19
            // seconds reporting 3 files.
            this.dispatcherTimer.Stop();

            lock (this.locker)
            {
                this.latestInfo = info;

                // Every result other than Added is counted as replaced.
                if (info.Result == FileDownsyncInfo.SyncResult.Added)
                {
                    this.addedCount++;
                }
                else
                {
                    this.replacedCount++;
                }
            }

            this.dispatcherTimer.Start();
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // Stopped first so that one burst produces one tick; the next download starts the
            // timer again.
            dispatcherTimer.Stop();

            FileDownsyncListenerHelper listenerHelper;

            lock (this.locker)
            {
                // Snapshot and reset happen under the same lock, so a download reported meanwhile
                // lands wholly in either this balloon or the next.
                listenerHelper = new FileDownsyncListenerHelper(this.branding, this.latestInfo, this.addedCount, this.replacedCount);

                this.addedCount = 0;
                this.replacedCount = 0;
                this.latestInfo = null;
            }

            Logger.Debug("added files: {0}, replaced files: {1}", listenerHelper.AddedCount, listenerHelper.ReplacedCount);

            // The balloon is shown after the lock is released.
            this.balloonViewModel.ShowBalloonTip(listenerHelper.TitleText, listenerHelper.BodyText, BalloonIcon.Info, customIcon);
        }
    }
}
