#region using

using System;



#endregion



namespace Updater
{
    /// <summary>
    /// Provides update folder operations like searching, creating & deleting
    /// </summary>
    public interface IUpdateFolderOperations
    {
        /// <summary>
        /// Gets the folder path.
        /// </summary>
        /// <value>The folder path.</value>
        string FolderPath { get; }



        /// <summary>
        /// Tries to create the folder
        /// </summary>
        void CreateFolder();

        /// <summary>
        /// Deletes the folder and all files within
        /// </summary>
        void DeleteFolder();

        /// <summary>
        /// Composes the temporary update exe file path using the version of the update package file
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>The temporary update exe file path</returns>
        string ComposeTempExePath(Version version);

        /// <summary>
        /// Composes the update exe file path using the version of the update package file
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>The update exe file path</returns>
        string ComposeExePath(Version version);

        /// <summary>
        /// Checks whether an update is available
        /// </summary>
        /// <returns>Returns the path to the update file whether available; otherwise null</returns>
        string GetUpdateExePathIfAvailable();

        /// <summary>
        /// Tries to parse the version of the specified exe file name.
        /// </summary>
        /// <param name="exeFileName">The exe file path.</param>
        /// <returns>Returns the parse version whether possible; otherwise null</returns>
        Version ExtractVersionFromExeFileName(string exeFileName);
    }
}
