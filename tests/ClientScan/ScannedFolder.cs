using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using JalneTia.PcSync.Logic.Sync.ClientAccess;
using JalneTia.PcSync.Logic.Sync.ClientScan;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts;
using JalneTia.PcSync.Logic.Sync.ClientScan.Contracts.Node;
using JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathSelector;
using JalneTia.PcSync.Logic.Sync.ClientScan.Update.PathUpdater;
using JalneTia.PcSync.Logic.Sync.ClientScan.Update.TreeUpdate;
using JalneTia.PcSync.Logic.Sync.ClientScan.Utilities;
using JalneTia.PcSync.Logic.Sync.Common;
using JalneTia.PcSync.Logic.Sync.Common.Contracts;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
using JalneTia.PcSync.Logic.Sync.Common.Contracts.Exceptions.Abort;
using JalneTia.PcSync.Logic.Sync.Common.Immutable.Update.TreeUpdater;
using JalneTia.PcSync.Logic.Sync.Core.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem;
using JalneTia.PcSync.Logic.Utilities.FileSystem;
using JalneTia.PcSync.Logic.Utilities.Time;
using Xunit;

namespace Tests.ClientScan
{
    /// <summary>
    /// A sync folder in a temp folder with the client scanner running on it, put together as 007's
    /// ClientScannerConfigurator does it. The class stands in for the session's error controller
    /// and the tray's listeners.
    /// </summary>
    public sealed class ScannedFolder : IDisposable, ISyncProcessorErrorController, IClientScanStateListener, IBalancedStateListener
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "clientscan-" + Guid.NewGuid().ToString("N"));
        public readonly AbortForwarder AbortForwarder = new AbortForwarder();
        public readonly ClientScanner Scanner;
        private readonly Thread thread;

        /// <summary>
        /// Makes the folders and files ("dir/" or "path=content"), then starts the scanner.
        /// </summary>
        public ScannedFolder(params string[] entries)
        {
            Directory.CreateDirectory(Path.Combine(Root, "sync"));
            foreach (var entry in entries)
            {
                var parts = entry.Split('=');
                Directory.CreateDirectory(Path.GetDirectoryName(SyncPath(parts[0])));
                if (parts.Length == 2)
                {
                    File.WriteAllText(SyncPath(parts[0]), parts[1]);
                }
            }

            var etags = new UniqueStringGenerator();
            var inspection = new FileSystemInspectionPathUpdaterFactory(new TimeProvider(), etags,
                new ClientInspector(AbortForwarder, new FileCdashComputer(), SyncPath(string.Empty)));
            Scanner = new ClientScanner(
                new TimeProvider(),
                AbortForwarder,
                new WatcherAdapter(SyncPath(string.Empty)),
                new NodeTaskTreeUpdaterFactory(new LegacyPathSelectorFactory(), new NodeTaskPathUpdaterFactory(etags)),
                new DefaultTreeUpdaterFactory<IClientScanNode>(new FailedPathSelectorFactory(), inspection),
                new DefaultTreeUpdaterFactory<IClientScanNode>(new UndefinedPathSelectorFactory(), inspection),
                new BalancedStateController(this),
                this,
                this);
            thread = new Thread(Scanner.Run);
            thread.Start();
        }

        public Exception UnexpectedException { get; private set; }

        public ClientScanState LastState { get; private set; }

        public static string Cdash(string content)
        {
            return new Cdash(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(content))).Cdash64;
        }

        public string SyncPath(string relativePath)
        {
            return Path.Combine(Root, "sync", relativePath);
        }

        /// <summary>
        /// The first snapshot whose root fulfils the condition, within 30 seconds.
        /// </summary>
        public IClientScanNode WaitForSnapshot(Func<IClientScanNode, bool> condition)
        {
            for (int i = 0; i < 600; i++)
            {
                var snapshot = Scanner.LatestSuccessfulSnapshot;
                if (snapshot != null && condition(snapshot.RootNode))
                {
                    return snapshot.RootNode;
                }

                Thread.Sleep(50);
            }

            Assert.Null(UnexpectedException);
            throw new TimeoutException("no snapshot as expected");
        }

        public void Dispose()
        {
            AbortForwarder.Abort();
            thread.Join();
            Directory.Delete(Root, true);
        }

        public void HandleUnexpectedException(Exception ex, string errorTrackingEventName)
        {
            UnexpectedException = ex;
        }

        public bool HandleExpectedException(Exception ex)
        {
            return ex is AbortRequestedException;
        }

        public void ClientScanStateChanged(ClientScanState newState)
        {
            LastState = newState;
        }

        public void BalancedStateChanged(bool newValue)
        {
        }
    }
}
