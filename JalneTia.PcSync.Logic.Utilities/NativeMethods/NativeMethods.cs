namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Windows API calls; they exist only on Windows and throw elsewhere.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// TOKEN_INFORMATION_CLASS value that asks GetTokenInformation for the elevation type.
        /// </summary>
        public const int TokenElevationTypeInformationClass = 18;

        // ShowWindow and SHChangeNotify values (SW_RESTORE, SHCNE_UPDATEDIR, SHCNE_UPDATEITEM).
        private const int SwRestore = 9;
        private const int ShcneUpdateDir = 0x00001000;
        private const int ShcneUpdateItem = 0x00002000;

        /// <summary>
        /// A null new name with DelayUntilReboot queues the file's deletion for the next boot.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out TokenElevationType tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Restores a minimized or maximized window to its normal size and position.
        /// </summary>
        public static bool RestoreWindow(IntPtr hWnd)
        {
            return ShowWindow(hWnd, SwRestore);
        }

        /// <summary>
        /// Tells the shell that the item at the path changed, so Explorer redraws it (and its
        /// overlay icon).
        /// </summary>
        public static void NotifyChange(string path)
        {
            SHChangeNotify(ShcneUpdateItem, HChangeNotifyFlags.SHCNF_PATHW, path, IntPtr.Zero);
        }

        /// <summary>
        /// Tells the shell that the folder at the path and everything below it changed.
        /// </summary>
        public static void NotifyChangeRecursive(string path)
        {
            SHChangeNotify(ShcneUpdateDir, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_NOTIFYRECURSIVE, path, IntPtr.Zero);
        }

        /// <summary>
        /// The path of a known folder (see KnownFolderGuids); empty when the shell has none for it.
        /// </summary>
        public static string GetKnownDirectoryPath(Guid knownFolderId)
        {
            string path;
            return SHGetKnownFolderPath(knownFolderId, 0, IntPtr.Zero, out path) == 0 ? path : string.Empty;
        }

        /// <summary>
        /// The serial number of the volume with the drive letter as 8 upper-case hex digits, the
        /// form WMI gives as Win32_LogicalDisk.VolumeSerialNumber; empty when it can't be read.
        /// </summary>
        public static string GetVolumeSerialNumber(string driveLetter)
        {
            uint serialNumber;
            uint maximumComponentLength;
            uint fileSystemFlags;
            if (!GetVolumeInformation(driveLetter + @":\", null, 0, out serialNumber, out maximumComponentLength, out fileSystemFlags, null, 0))
            {
                return string.Empty;
            }

            return serialNumber.ToString("X8", CultureInfo.InvariantCulture);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern void SHChangeNotify(int wEventId, HChangeNotifyFlags uFlags, string dwItem1, IntPtr dwItem2);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize);
    }
}
