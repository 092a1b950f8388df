/*
 * Reads the running assembly's metadata once, in the constructor, and works out where the product
 * should be installed and where it runs now. Each metadata text stays empty when its attribute is
 * missing. The install folder is a product-named folder under the user's local application data.
 * Two flags compare it with the running folder: one marks a folder whose name starts with
 * "_setup_", the other marks running from the install folder itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Reflection;
using SharedCode.Interfaces;
using JalneTia.PcSync.Logic.Utilities;

namespace SmartDriveSync.Models.Settings
{
	public class SystemApplication : IApplication
	{
		public SystemApplication()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			Copyright = string.Empty;
			if(Attribute.IsDefined(assembly, typeof(AssemblyCopyrightAttribute)))
			{
				Attribute attribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
				Copyright = ((AssemblyCopyrightAttribute)attribute).Copyright;
			}

			CompanyName = string.Empty;
			if(Attribute.IsDefined(assembly, typeof(AssemblyCompanyAttribute)))
			{
				Attribute attribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
				CompanyName = ((AssemblyCompanyAttribute)attribute).Company;
			}

			ProductName = string.Empty;
			if(Attribute.IsDefined(assembly, typeof(AssemblyProductAttribute)))
			{
				Attribute attribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
				ProductName = ((AssemblyProductAttribute)attribute).Product;
			}

			LongName = string.Empty;
			if(Attribute.IsDefined(assembly, typeof(AssemblyTitleAttribute)))
			{
				Attribute attribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
				LongName = ((AssemblyTitleAttribute)attribute).Title;
			}

			Description = string.Empty;
			if(Attribute.IsDefined(assembly, typeof(AssemblyDescriptionAttribute)))
			{
				Attribute attribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute));
				Description = ((AssemblyDescriptionAttribute)attribute).Description;
			}

			ProductVersion = assembly.GetName().Version.ToString();
			RunningExeName = Path.GetFileName(assembly.Location);
			RunningDirPath = Path.GetDirectoryName(assembly.Location);
			
			var fileSystemHelper = new FileSystemHelper();

			// Built with a trailing backslash. For example, a base of C:\Data and a product named
			// Sync give C:\Data\Sync\.
			ProposedInstalledDirPath = fileSystemHelper.GetUserLocalApplicationDataDirectoryPath() + @"\" + ProductName + @"\";

			const string TempDirPrefix = "_setup_";
			if(RunningDirPath != null)
			{
				var runningDirInfo = new DirectoryInfo(RunningDirPath);
				// Only the last folder name is tested. The flag stays false when RunningDirPath is
				// null.
				IsRunningFromSetupDir = runningDirInfo.Name.StartsWith(TempDirPrefix, StringComparison.OrdinalIgnoreCase);
			}

			// Appended so that RunningDirPath ends with a backslash, like
			// ProposedInstalledDirPath; without it the equality test below could never hold. A
			// null directory turns into a lone backslash here.
			RunningDirPath += @"\";

			ProposedInstalledExePath = ProposedInstalledDirPath + RunningExeName;
			IsRunningAsInstalled = RunningDirPath.Equals(ProposedInstalledDirPath, StringComparison.OrdinalIgnoreCase);
		}

		public string ProductName { get; private set; }
		public string ProposedInstalledDirPath { get; private set; }
		public string ProposedInstalledExePath { get; private set; }
		public string LongName { get; private set; }
		public string ProductVersion { get; private set; }
		public string CompanyName { get; private set; }
		public string Copyright { get; private set; }
		public string Description { get; private set; }
		public string RunningExeName { get; private set; }
		public string RunningDirPath { get; private set; }
	    public bool IsRunningFromSetupDir { get; private set; }
	    public bool IsRunningAsInstalled { get; private set; }
	}
}
