using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Json;
using JalneTia.PcSync.Logic.Utilities.Processes;
using JalneTia.PcSync.Logic.Utilities.Time;
using SharedCode;
using SharedCode.Interfaces;
using Tests.RestFs;
using Updater;
using Xunit;

namespace Tests.UpdateTracking
{
    /// <summary>
    /// The silent update against the stand-in update server, built as App.xaml.cs (SmartDriveSync) builds it
    /// in ConfigureAndStartSilentUpdateDownloaderThread and ExitIfSilentUpdateInstallationRequired,
    /// with SmartDriveSync's settings handed in as ProgramSettings.
    /// </summary>
    public class UpdateTests
    {
        private static readonly byte[] Setup = { 0x4d, 0x5a, 0x90, 0x00, 0x03 };

        private static string Rule(string min, string max, double fraction, string version, string md5)
        {
            return "{\"MinVersion\":\"" + min + "\",\"MaxVersion\":\"" + max + "\",\"Fraction\":" + fraction.ToString(CultureInfo.InvariantCulture) +
                ",\"Version\":\"" + version + "\",\"Md5Hash\":\"" + md5 + "\",\"DownloadFilename\":\"setup.bin\"}";
        }

        private static void Publish(StandIn standIn, int rolloutId, params string[] rules)
        {
            Directory.CreateDirectory(standIn.Server.UpdateFolder);
            string setup = Path.Combine(standIn.Server.UpdateFolder, "setup.bin");
            if (!File.Exists(setup))
            {
                File.WriteAllBytes(setup, Setup);
            }

            File.WriteAllText(Path.Combine(standIn.Server.UpdateFolder, "update.json"),
                "{\"RolloutId\":" + rolloutId + ",\"UpdateRules\":[" + string.Join(",", rules) + "]}");
        }

        private static string Md5(byte[] content)
        {
            return string.Concat(MD5.Create().ComputeHash(content).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Starts the background check as the program does at each start, until the rollout is
        /// marked handled.
        /// </summary>
        private static void CheckUntilHandled(IBranding branding, ProgramSettings settings, int rolloutId)
        {
            var fileDownloader = new FileDownloader(settings.UserAgent);
            var infoDownloader = new UpdateInfoDownloader(fileDownloader, new JsonService(),
                settings.UpdateBaseUrl + branding.GetBrandingValue<string>("UpdateJsonFileName"));
            var localUpdateInfo = new LocalUpdateInfo(new Version(settings.ProductVersion), settings.UpdateTestId);
            var downloader = new SilentUpdateDownloader(new TimeProvider(), infoDownloader,
                ExecutableDownloader(settings, fileDownloader), localUpdateInfo, settings);
            downloader.Start();
            try
            {
                Wait.For(() => settings.RolloutId == rolloutId);
            }
            finally
            {
                downloader.Stop();
            }
        }

        private static UpdateExecutableDownloader ExecutableDownloader(ProgramSettings settings, FileDownloader fileDownloader)
        {
            var folder = new UpdateFolderOperations(new Version(settings.ProductVersion), new FileSystemService(), settings.UpdatePackageFolderPath);
            return new UpdateExecutableDownloader(fileDownloader, new FileMd5Computer(), new FileSystemService(), folder, settings.UpdateBaseUrl);
        }

        /// <summary>
        /// A new rollout: the first rule matching 1.8.0.0 and the update id is taken, its setup
        /// downloaded, its MD5 checked (case aside) and kept under its version's name. At the next
        /// start, a rollout whose rules all miss (version range, fraction) downloads nothing but is
        /// marked handled.
        /// </summary>
        [Fact]
        public void NewRolloutDownloadsTheFirstMatchingRulesSetup()
        {
            using (var standIn = new StandIn())
            {
                var branding = new BrandingContainer().GetActiveBranding();
                ProgramSettings settings = standIn.Settings;
                settings.UpdateTestId = 0.5;
                Publish(standIn, 7,
                    Rule("1.0.0.0", "1.7.9.9", 1.0, "2.0.0.0", Md5(Setup)),
                    Rule("1.8.0.0", "2.9.9.9", 0.5, "3.0.0.0", Md5(Setup)),
                    Rule("1.0.0.0", "2.9.9.9", 1.0, "4.0.0.0", Md5(Setup)));
                CheckUntilHandled(branding, settings, 7);

                Publish(standIn, 8,
                    Rule("1.8.0.1", "2.9.9.9", 1.0, "5.0.0.0", Md5(Setup)),
                    Rule("1.0.0.0", "2.9.9.9", 0.4, "6.0.0.0", Md5(Setup)));
                CheckUntilHandled(branding, settings, 8);

                var files = Directory.GetFiles(Path.Combine(standIn.Folder, "Updates"));
                Assert.Equal(new[] { "setup-3.0.0.0.exe" }, files.Select(Path.GetFileName));
                Assert.Equal(Setup, File.ReadAllBytes(files[0]));
            }
        }

        /// <summary>
        /// A setup whose MD5 differs from the rule's is refused and not kept as a setup; one the
        /// server does not have fails the download.
        /// </summary>
        [Fact]
        public void SetupWithWrongMd5OrMissingIsRefused()
        {
            using (var standIn = new StandIn())
            {
                Publish(standIn, 7);
                var downloader = ExecutableDownloader(standIn.Settings, new FileDownloader(standIn.Settings.UserAgent));

                Assert.Throws<InvalidDataException>(() =>
                    downloader.DownloadAndValidate("setup.bin", Md5(new byte[] { 1 }), new Version(3, 0, 0, 0), CancellationToken.None));
                Assert.False(File.Exists(Path.Combine(standIn.Folder, "Updates", "setup-3.0.0.0.exe")));
                Assert.Throws<WebException>(() => downloader.DownloadAndValidate("missing.bin", Md5(Setup), new Version(3, 0, 0, 0), CancellationToken.None));
            }
        }

        /// <summary>
        /// At start the highest downloaded setup above the running version is started with
        /// /update=1; with none above it, the update folder is removed.
        /// </summary>
        [Fact]
        public void InstallerStartsTheHighestNewerSetupElseClearsTheFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "UpdateTests_" + Guid.NewGuid().ToString("N"));
            string updates = Path.Combine(folder, "Updates");
            Directory.CreateDirectory(updates);
            try
            {
                foreach (string version in new[] { "1.5.0.0", "2.1.0.0", "2.0.0.0" })
                {
                    string setup = Path.Combine(updates, "setup-" + version + ".exe");
                    File.WriteAllText(setup, "#!/bin/sh\necho \"" + version + " $1\" > \"" + folder + "/started\"\n");
                    Process.Start("chmod", "+x \"" + setup + "\"").WaitForExit();
                }

                var installer = new SilentUpdateInstaller(
                    new UpdateFolderOperations(new Version(1, 8, 0, 0), new FileSystemService(), updates + @"\"), new ProcessService());
                Assert.True(installer.StartUpdateProcessIfRequired());
                Wait.For(() => File.Exists(Path.Combine(folder, "started")) && File.ReadAllText(Path.Combine(folder, "started")).EndsWith("\n"));
                Assert.Equal("2.1.0.0 /update=1\n", File.ReadAllText(Path.Combine(folder, "started")));

                installer = new SilentUpdateInstaller(
                    new UpdateFolderOperations(new Version(2, 1, 0, 0), new FileSystemService(), updates + @"\"), new ProcessService());
                Assert.False(installer.StartUpdateProcessIfRequired());
                Assert.False(Directory.Exists(updates));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
