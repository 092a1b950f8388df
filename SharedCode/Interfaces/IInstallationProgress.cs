/*
 * Receives installation progress as a percentage. The int type does not limit it to any range.
 */
namespace SharedCode.Interfaces
{
    public interface IInstallationProgress
    {
        void ReportProgress( int percentProgress );
    }
}
