namespace JalneTia.PcSync.Logic.Utilities.NativeMethods
{
    using System;

    /// <summary>
    /// Ids of the Windows known folders (FOLDERID_*) asked for through GetKnownDirectoryPath.
    /// </summary>
    public static class KnownFolderGuids
    {
        /// <summary>
        /// The user's profile folder (FOLDERID_Profile).
        /// </summary>
        public static readonly Guid DirIdProfile = new Guid("5E6C858F-0E22-4760-9AFE-EA3317B67173");

        /// <summary>
        /// The user's Links folder, the favorites of Explorer's navigation pane (FOLDERID_Links).
        /// </summary>
        public static readonly Guid DirIdLinks = new Guid("BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968");
    }
}
