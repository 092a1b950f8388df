/*
 * Progress sink that discards every report, for installs without a progress display.
 */
using SharedCode.Interfaces;

namespace SmartDriveSync.Models.Settings
{
    public class NullInstallationProgress : IInstallationProgress
    {
        public void ReportProgress(int percentProgress)
        {
            // nothing to do here
        }
    }
}
