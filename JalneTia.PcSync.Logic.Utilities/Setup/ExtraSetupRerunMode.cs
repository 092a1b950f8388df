/*
 * ExtraSetupMode selects a setup run; ExtraSetupRerunMode reports whether a step needs elevation.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public enum ExtraSetupMode
    {
        Program,
        Install,
        Uninstall,
        Update
    }

    public enum ExtraSetupRerunMode
    {
        None,
        ElevationRequired
    }
}
