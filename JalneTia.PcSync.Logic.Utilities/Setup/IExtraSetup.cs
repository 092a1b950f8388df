/*
 * Setup contract that runs in a given ExtraSetupMode and answers whether installation or elevation
 * is needed, overall or for the shell extension.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IExtraSetup
    {
        void Run(ExtraSetupMode mode);
        bool IsInstallationRequired();
        bool IsElevationRequiredForShellExt();
        bool IsElevationRequired();
        bool IsInstallationRequiredForShellExt();
    }
}
