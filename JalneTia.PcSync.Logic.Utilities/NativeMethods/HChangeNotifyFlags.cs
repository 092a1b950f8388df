/*
 * Flag values for the Windows SHChangeNotify call. The low values pick how items are passed and
 * are alternatives rather than separate bits; 0x1000 and above request flushing or recursion.
 */
using System;

namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    [Flags]
    public enum HChangeNotifyFlags
    {
        SHCNF_IDLIST = 0x0000,
        SHCNF_PATHA = 0x0001,
        SHCNF_PRINTERA = 0x0002,
        SHCNF_DWORD = 0x0003,
        SHCNF_PATHW = 0x0005,
        SHCNF_PRINTERW = 0x0006,
        SHCNF_FLUSH = 0x1000,
        SHCNF_FLUSHNOWAIT = 0x3000,
        SHCNF_NOTIFYRECURSIVE = 0x00010000
    }
}
