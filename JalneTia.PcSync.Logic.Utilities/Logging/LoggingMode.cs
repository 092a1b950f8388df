/*
 * Three logging modes, named like the first three ExtraSetupMode values.
 */
namespace JalneTia.PcSync.Logic.Utilities.Logging
{
    public enum LoggingMode
    {
        Program,
        Install,
        Uninstall
    }
}
