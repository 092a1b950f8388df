/*
 * Carries out install, uninstall, start and setup cleanup for the per-user installation that
 * IApplication describes. Install copies the running folder into the install folder unless it
 * already runs from there. It then creates the sync folder, writes configuration entries, runs the
 * extra setup when needed, sets up shortcuts and reports progress from 10 to 100. Uninstall
 * removes shortcuts, the extra setup and the entries, then schedules the install folder for
 * deletion. Folders are removed later by a hidden cmd that waits before calling rmdir.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Security.Permissions;
using IWshRuntimeLibrary;
using NLog;
using SharedCode.Interfaces;
using SmartDriveSync.Interfaces;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Contracts.Processes;
using JalneTia.PcSync.Logic.Utilities.Setup;
using File = System.IO.File;

namespace SmartDriveSync.Models.Settings
{
	public class SystemInstallation : IInstall
	{
	    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	    /// <summary>
	    /// Picks the switch that StartApplication passes: /autostart for an update, /firstrun
	    /// otherwise.
	    /// </summary>
	    private readonly bool isUpdate;
		/// <summary>
		/// May be null; Install and Uninstall then skip the extra setup step.
		/// </summary>
		private readonly IExtraSetupRunner extraSetupRunner;
		private readonly IApplication application;
		private readonly IBranding branding;
		private readonly IProgramConfiguration programConfiguration;
		private readonly IProcessService processService;
		private readonly IFileSystemService fileSystemService;
		private readonly ISingleInstance singleInstance;
	    private readonly IFileSystemHelper fileSystemHelper;

	    public SystemInstallation(
            bool isUpdate,
            IExtraSetupRunner extraSetupRunner,
            IApplication application,
            IBranding branding,
            IProgramConfiguration programConfiguration,
            IProcessService processService,
            IFileSystemService fileSystemService,
            ISingleInstance singleInstance,
            IFileSystemHelper fileSystemHelper)
		{
			this.isUpdate = isUpdate;
			this.extraSetupRunner = extraSetupRunner;

			this.application = application;
			this.branding = branding;
			this.programConfiguration = programConfiguration;
			this.processService = processService;
			this.fileSystemService = fileSystemService;
			this.singleInstance = singleInstance;
		    this.fileSystemHelper = fileSystemHelper;
		}

		public void Uninstall()
		{
			Logger.Debug("uninstalling ...");

			DeleteShortcuts();

			// Runs in-process when no elevation is needed, and otherwise through the elevated
			// path, in the same Uninstall mode.
			if (extraSetupRunner != null)
			{
			    if (extraSetupRunner.DoesNotRequireElevation())
			    {
			        extraSetupRunner.Run(ExtraSetupMode.Uninstall);
			    }
			    else
			    {
			        extraSetupRunner.RunElevated(ExtraSetupMode.Uninstall);
			    }
            }

			programConfiguration.DeleteEntries();

			Logger.Debug(@"deleting installation dir: " + application.ProposedInstalledDirPath);
			// The install folder is not removed directly. It goes last, through the delayed
			// background command, after shortcuts, extra setup and entries are gone.
			DeleteDirLater(application.ProposedInstalledDirPath);
		}

		[SecurityPermission(SecurityAction.Demand, Unrestricted = true)]
		public void StartApplication()
		{
		    if (!isUpdate)
		    {
				processService.StartProcess(application.ProposedInstalledExePath, "/firstrun");
			}
		    else
		    {
				processService.StartProcess(application.ProposedInstalledExePath, "/autostart");
		    }
		}

		public void CleanUp()
		{
			// Only a setup copy cleans up, never the installed program. For example, a run from a
			// "_setup_x" folder outside the install path deletes that folder and the sync file
			// transfer folder.
			if(!application.IsRunningAsInstalled && application.IsRunningFromSetupDir)
			{
				Logger.Debug(@"deleting setup dir: " + application.RunningDirPath);
				DeleteDirLater(application.RunningDirPath);

				Logger.Debug(@"deleting sync file transfer dir: " + programConfiguration.SyncFileTransferDirPath);
				DeleteDirLater(programConfiguration.SyncFileTransferDirPath);
			}
		}

		[SecurityPermission(SecurityAction.Demand, Unrestricted = true)]
		private void DeleteDirLater(string dirPath)
		{
			string deleteCmd = @"ping 127.0.0.1 > nul && ping 127.0.0.1 > nul && rmdir /s /q """ + dirPath + @"""";
			// Runs cmd through the shell in a hidden window, so the user sees no console.
			ProcessStartInfo processInfo
                = new ProcessStartInfo(@"cmd", @"/c " + deleteCmd)
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = true
                };
			processService.StartProcess(processInfo);
		}

		public void PostInstall()
		{
			ResetRegistryEntries();
		}

		public void Install(IInstallationProgress installationProgress)
		{
			Logger.Debug("installing ...");

			// The single-instance cleanup runs before any files are copied or progress is
			// reported.
			singleInstance.Cleanup();

			installationProgress.ReportProgress(10);

			// When the program already runs from the install folder, copying and sync folder
			// creation are skipped, so progress jumps from 10 straight to 50.
			if(!application.IsRunningAsInstalled)
			{
				fileSystemService.CopyDirectoryRecursive(
					application.RunningDirPath,
					application.ProposedInstalledDirPath);

				installationProgress.ReportProgress(30);
			}

			if(!application.IsRunningAsInstalled)
			{
				CreateEmptyLocalSyncDirectory();
			}
            
			installationProgress.ReportProgress(50);

			programConfiguration.CreateEntries();

			installationProgress.ReportProgress(66);

			// Short-circuits: IsInstallationRequired is asked only when a runner exists.
			if (extraSetupRunner != null && extraSetupRunner.IsInstallationRequired())
			{
			    if (extraSetupRunner.DoesNotRequireElevation())
			    {
			        extraSetupRunner.Run(ExtraSetupMode.Install);
			    }
			    else
			    {
			        // The elevated path counts one more guideline display before it runs.
			        // PostInstall later resets the count to zero.
			        programConfiguration.ShellExtGuidelineDisplayCount++;
			        extraSetupRunner.RunElevated(ExtraSetupMode.Install);
			    }
			}
			
			installationProgress.ReportProgress(83);

			// create shortcuts
			bool withDesktopShortcut = !programConfiguration.IsInstalledProductFound;
			// With an installed product already found, the desktop shortcut is only renamed if one
			// exists and is never newly created. The start menu and Links shortcuts are created
			// either way.
			CreateShortcuts(withDesktopShortcut);


			installationProgress.ReportProgress(100);

			// A run from the installed copy leaves the auto-start setting untouched.
			if(application.IsRunningAsInstalled)
			{
				return;
			}

			if(!programConfiguration.IsInstalledProductFound)
			{
				programConfiguration.AutoStart = true;
			}
			else
			{
				// Assigning the current value runs the AutoStart setter again with the stored
				// choice.
				programConfiguration.AutoStart = programConfiguration.AutoStart;
			}
		}

		#region shortcuts

		/// <summary>
		/// Each shortcut is first renamed to the branding name if one for its target exists, and is
		/// created only when RenameShortcut returns false. Empty folder paths are skipped.
		/// </summary>
		private void CreateShortcuts(bool withDesktopShortcut)
		{
			Logger.Debug("CreateShortcuts +++");
			string desktopPath
				= fileSystemHelper.GetUserDesktopDirectoryPath();
			string startmenuPath
				= fileSystemHelper.GetUserStartmenuProgramsDirectoryPath();
			string linksPath
				= fileSystemHelper.GetUserLinksDirectoryPath();

            if(!string.IsNullOrEmpty(desktopPath))
			{
				if(!fileSystemHelper.RenameShortcut(application.ProposedInstalledExePath, desktopPath, branding.GetBrandingValue<string>("ApplicationName")))
				{
					if(withDesktopShortcut)
					{
						fileSystemHelper.CreateShortcut(application.ProposedInstalledExePath, desktopPath, branding.GetBrandingValue<string>("ApplicationName"), application.Description);
					}
				}
			}

			Logger.Debug(@"creating Startmenu Shortcut ...");
			if(!string.IsNullOrEmpty(startmenuPath))
			{
				if(!fileSystemHelper.RenameShortcut(application.ProposedInstalledExePath, startmenuPath, branding.GetBrandingValue<string>("ApplicationName")))
				{
					fileSystemHelper.CreateShortcut(application.ProposedInstalledExePath, startmenuPath, branding.GetBrandingValue<string>("ApplicationName"), application.Description);
				}
			}

			// Archiv-Ordner
			string archivPath = programConfiguration.SyncFolderPath.Replace(branding.GetBrandingValue<string>("ApplicationAlias"), branding.GetBrandingValue<string>("ApplicationAliasOld"));

			// Swapping the current alias for the old one gives the old sync folder path. For
			// example, ...\NewAlias becomes ...\OldAlias, which moves to "...\OldAlias (Archiv)".
			// The replace is case-sensitive, but this check ignores case.
			if (!string.Equals(archivPath, programConfiguration.SyncFolderPath, StringComparison.OrdinalIgnoreCase))
			{
				// delete the old shortcut
				fileSystemHelper.DeleteShortcuts(archivPath, linksPath);

				// rename the old folder to preserve older files
				fileSystemHelper.MoveDirectory(archivPath, archivPath + " (Archiv)");
			}

			Logger.Debug("creating Links Shortcut ...");
			if (!string.IsNullOrEmpty(linksPath))
			{
				if (!fileSystemHelper.RenameShortcut(programConfiguration.SyncFolderPath, linksPath, branding.GetBrandingValue<string>("ApplicationAlias")))
				{
					// The Links shortcut takes its icon from the installed executable at index 0
					// and has an empty description.
					fileSystemHelper.CreateShortcut(programConfiguration.SyncFolderPath, linksPath, branding.GetBrandingValue<string>("ApplicationAlias"), string.Empty, application.ProposedInstalledExePath + @",0");
				}
			}
			Logger.Debug("CreateShortcuts ---");
		}

		private void DeleteShortcuts()
		{
			Logger.Debug("deleting shortcuts ...");
			// Removes shortcuts to the installed executable from the desktop and the start menu.
			// The sync folder shortcut is removed from Links only when that folder path is known.
			fileSystemHelper.DeleteShortcuts(application.ProposedInstalledExePath, fileSystemHelper.GetUserDesktopDirectoryPath());
			fileSystemHelper.DeleteShortcuts(application.ProposedInstalledExePath, fileSystemHelper.GetUserStartmenuProgramsDirectoryPath());

            string linksFolder
                = fileSystemHelper.GetUserLinksDirectoryPath();

            if (!string.IsNullOrEmpty(linksFolder))
            {
                fileSystemHelper.DeleteShortcuts(programConfiguration.SyncFolderPath, linksFolder);
            }
		}

		#endregion

		#region create local sync dir

		private void CreateEmptyLocalSyncDirectory()
		{
			Logger.Debug(@"CreateEmptyLocalSyncDirectory(); creating (if it does not exist so far) ...");
			// A failure here is only logged, so installation goes on without the sync folder.
			try
			{
				fileSystemService.CreateDirectory(programConfiguration.SyncFolderPath);
			}
			catch(Exception exception)
			{
				Logger.Debug(@"CreateEmptyLocalSyncDirectory(); creating failed: " + exception.Message);
			}
		}

		#endregion

		/// <summary>
		/// Called from PostInstall. Zeroing the counter undoes the increment Install adds on the
		/// elevated extra-setup path.
		/// </summary>
		private void ResetRegistryEntries()
		{
			// reset this counter so the controle for display again starts fresh
			programConfiguration.ShellExtGuidelineDisplayCount = 0;
		}

	}
}
