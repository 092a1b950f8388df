/*
 * Runner contract that runs setup directly or elevated; DoesNotRequireElevation is phrased as a
 * negative check.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IExtraSetupRunner
    {
        void Run(ExtraSetupMode mode);
        bool IsInstallationRequired();
        bool DoesNotRequireElevation();
        void RunElevated(ExtraSetupMode mode);
        bool IsInstallationRequiredForShellExt();
    }
}
