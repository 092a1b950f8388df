namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    using System;

    /// <summary>
    /// Flags of MoveFileEx, with the Win32 MOVEFILE_* values.
    /// </summary>
    [Flags]
    public enum MoveFileFlags
    {
        DelayUntilReboot = 0x4
    }
}
