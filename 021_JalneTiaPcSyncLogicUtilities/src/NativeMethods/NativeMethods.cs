namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Windows API calls; they exist only on Windows and throw elsewhere.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// TOKEN_INFORMATION_CLASS value that asks GetTokenInformation for the elevation type.
        /// </summary>
        public const int TokenElevationTypeInformationClass = 18;

        /// <summary>
        /// A null new name with DelayUntilReboot queues the file's deletion for the next boot.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, out TokenElevationType tokenInformation, int tokenInformationLength, out int returnLength);
    }
}
