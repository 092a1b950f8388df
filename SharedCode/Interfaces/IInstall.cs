/*
 * Installation lifecycle operations. Install takes an IInstallationProgress to which it can report
 * progress.
 */
namespace SharedCode.Interfaces
{
    public interface IInstall
    {
        void Uninstall();
        void CleanUp();
        void PostInstall();
        void Install( IInstallationProgress installationProgress );
        void StartApplication();
    }
}
