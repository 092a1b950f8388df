/*
 * Token elevation kinds, numbered from 1 like the Windows TOKEN_ELEVATION_TYPE values, so Full is
 * 2 and Limited is 3.
 */
namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    public enum TokenElevationType
    {
        TokenElevationTypeDefault = 1,
        TokenElevationTypeFull,
        TokenElevationTypeLimited
    }
}
