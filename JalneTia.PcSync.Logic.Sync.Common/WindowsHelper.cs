/*
 * Prepares and inspects Windows directories, deleting contents through the Visual Basic FileSystem
 * API so that removed items go to the Recycle Bin. PrepareDir creates a missing directory, or on
 * request empties an existing one and then checks that it really is empty. Deletion logs each
 * failure at debug level and moves on, falling back from deleting a whole subdirectory to deleting
 * its contents one by one.
 */
using System;
using System.IO;

using Microsoft.VisualBasic.FileIO;
using NLog;


namespace JalneTia.PcSync.Logic.Sync.Common
{
	public static class WindowsHelper
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// A missing directory gives false; an unreadable one gives true, through
		/// DirMayHaveContents.
		/// </summary>
		public static bool DirExistsAndMayHaveContents(string winDirPath)
		{
			if (!Directory.Exists(winDirPath))
			{
				return false;
			}
			return DirMayHaveContents(winDirPath);
		}


		public static bool PrepareDir(string winDirPath, bool clearOldContents)
		{
			Logger.Debug("+++");
			Logger.Debug("path: " + winDirPath);
			Logger.Debug("clear old contents: " + clearOldContents);

			// Create/ensure empty dir
			if (!Directory.Exists(winDirPath))
			{
				Logger.Debug("dir does not exist");
				// A newly created directory is empty, so clearing is skipped.
				clearOldContents = false;
				if (!CreateDir(winDirPath))
				{
					Logger.Debug("--- failed (could not create dir)");
					return false;
				}
			}
			if (clearOldContents)
			{
				DelDirContentsPermissivly(winDirPath);

				// Deletion swallows errors, so emptiness has to be checked afterwards.
				if (DirMayHaveContents(winDirPath))
				{
					Logger.Debug("--- failed (could not clear old contents)");
					return false;
				}
			}

			Logger.Debug("--- ok");
			return true;
		}

		private static bool CreateDir(string winDirPath)
		{
			Logger.Debug("+++ path: " + winDirPath);
			try
			{
				Directory.CreateDirectory(winDirPath);
			}
			catch (IOException e)
			{
				Logger.Debug("--- failed (IOException)", e);
				return false;
			}
			catch (UnauthorizedAccessException e)
			{
				Logger.Debug("--- failed (UnauthorizedAccessException)", e);
				return false;
			}
			catch (Exception e)
			{
				Logger.Debug("Exception", e);
			}

			Logger.Debug("--- ok");
			return true;
		}


		/// <summary>
		/// IO or access errors return true because emptiness cannot be confirmed. For example, a
		/// directory that denies access makes PrepareDir return false.
		/// </summary>
		private static bool DirMayHaveContents(string winDirPath)
		{
			Logger.Debug("+++ path: " + winDirPath);
			try
			{
				if (Directory.GetFiles(winDirPath).Length > 0)
				{
					Logger.Debug("--- ok; contains files");
					return true;
				}
				if (Directory.GetDirectories(winDirPath).Length > 0)
				{
					Logger.Debug("--- ok; contains subdirs");
					return true;
				}
			}
			catch (IOException e)
			{
				Logger.Debug("--- failed (IOException)", e);
				return true;
			}
			catch (UnauthorizedAccessException e)
			{
				Logger.Debug("--- failed (UnauthorizedAccessException)", e);
				return true;
			}

			Logger.Debug("--- ok; is empty");
			return false;
		}


		/// <summary>
		/// If deleting the whole directory fails with anything other than a missing directory, this
		/// falls back to emptying it item by item; the directory itself may then remain.
		/// </summary>
		private static void DelDirPermissivly(string dirPath)
		{
			try
			{
				FileSystem.DeleteDirectory(dirPath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
			}
			catch (DirectoryNotFoundException e)
			{
				Logger.Debug("DirectoryNotFoundException", e);
			}
			catch (IOException e)
			{
				Logger.Debug("IOException", e);
				DelDirContentsPermissivly(dirPath);
			}
			catch (Exception e)
			{
				Logger.Debug("Exception", e);
				DelDirContentsPermissivly(dirPath);
			}
		}


		/// <summary>
		/// Subdirectories are handled first, then files, and each file error is logged and skipped.
		/// Errors from listing the directory are not caught here.
		/// </summary>
		private static void DelDirContentsPermissivly(string dirPath)
		{
			var dirInfo = new DirectoryInfo(dirPath);

			foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
			{
				DelDirPermissivly(subDirInfo.FullName);
			}
			foreach (FileInfo fileInfo in dirInfo.GetFiles())
			{
				try
				{
					FileSystem.DeleteFile(fileInfo.FullName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
				}
				catch (FileNotFoundException e)
				{
					Logger.Debug("FileNotFoundException", e);
				}
				catch (IOException e)
				{
					Logger.Debug("IOException", e);
				}
				catch (Exception e)
				{
					Logger.Debug("Exception", e);
				}
			}
		}
	}
}
