/*
 * Contract for finding the user's standard folders, managing shortcuts and moving directories.
 * RenameShortcut returns a bool, and SystemInstallation creates a new shortcut only when that
 * returns false.
 */
namespace SmartDriveSync.Interfaces
{
	public interface IFileSystemHelper
	{
		string GetUserDirectoryPath();
		string GetUserLinksDirectoryPath();
		string GetUserDesktopDirectoryPath();
		string GetUserDocumentsDirectoryPath();
        string GetUserLocalApplicationDataDirectoryPath();
        string GetUserStartmenuProgramsDirectoryPath();
        bool RenameShortcut(string targetPath, string shortcutDirectoryPath, string newName);
		void CreateShortcut(string targetPath, string shortcutDirectoryPath, string shortcutName, string description);
		/// <summary>
		/// This overload adds iconLocation, given as a path with an icon index such as "app.exe,0".
		/// </summary>
		void CreateShortcut(string targetPath, string shortcutDirectoryPath, string shortcutName, string description, string iconLocation);
        void DeleteShortcuts(string targetPath, string shortcutDirectoryPath);
	    bool MoveDirectory(string sourceDirName, string destDirName);
	}
}
