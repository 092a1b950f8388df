namespace Tests.RestFs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using CloudServer;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.Communication.RestFs.Session;
    using JalneTia.Communication.RestFs.TrafficControl;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Utilities.Json;
    using SharedCode;
    using SharedCode.Interfaces;

    /// <summary>
    /// The stand-in cloud server on 127.0.0.1 and a free port, with one account, and the RestFs
    /// client built in front of it as the program builds it.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        internal const string UserName = "alice@web.de";
        internal const string Password = "pw&1 +ä";
        internal const ulong Quota = 1000000;

        internal StandIn()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "restfs-" + Guid.NewGuid().ToString("N"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.Server = new StandInServer(port, Path.Combine(this.Folder, "server"));
            this.Server.AddAccount(UserName, Password, Quota);
            this.Server.Start();
            this.Settings = new ProgramSettings(new BrandingContainer().GetActiveBranding(), this.Server.BaseUri, this.Folder);
        }

        internal StandInServer Server { get; }

        /// <summary>
        /// The program's settings, pointed at this server and below the test's folder.
        /// </summary>
        internal ProgramSettings Settings { get; }

        /// <summary>
        /// A temp folder for the test; the server's data is in its subfolder "server".
        /// </summary>
        internal string Folder { get; }

        internal IRestFsContext SignIn()
        {
            string sessionId = Registered.SessionManager(this.Settings).GetNewSessionId(UserName, Password);
            return new RestFsContext(this.Settings.RestFsApiUri, this.Settings.RestFsApiKey, this.Settings.UserAgent, this.Settings.RestFsXuiAppHeader, UserName, sessionId);
        }

        internal IRestFs Connect(IRestFsContext context, ITrackingService tracking = null)
        {
            var trafficController = new TrafficController(new TrafficInterval(this.Settings.TrafficControlBaseIntervalMillis, this.Settings.TrafficControlMaximumStep), tracking ?? new RecordingTracking());
            return RestFsConfigurator.Configure(context, new RestFsResponseParser(new JsonService()), trafficController);
        }

        /// <summary>
        /// Signs in once the account's storage is there: the quota provider creates it, as at the
        /// start of each sync session.
        /// </summary>
        internal IRestFs ConnectWithStorage()
        {
            Registered.QuotaProvider(this.Settings).GetQuotaInformation(UserName, Password);
            return this.Connect(this.SignIn());
        }

        public void Dispose()
        {
            this.Server.Dispose();
            Directory.Delete(this.Folder, true);
        }
    }

    /// <summary>
    /// Records what is tracked. UsageInfo's Tracking keeps its wait handles in static fields, so one
    /// process holds one (TrackingTests runs it against the stand-in); the other tests hand in this.
    /// </summary>
    internal sealed class RecordingTracking : ITrackingService
    {
        internal List<string> Events { get; } = new List<string>();

        internal List<string> Errors { get; } = new List<string>();

        public bool TrackEvent(string section, string bereichslabels)
        {
            this.Events.Add(section + "?" + bereichslabels);
            return true;
        }

        public void TrackError(string errorEventName) => this.Errors.Add(errorEventName);

        public bool TrackEventForUser(string section, string bereichslabels, string email, string hid) => this.TrackEvent(section, bereichslabels);

        public void Exit()
        {
        }
    }

    /// <summary>
    /// Records the transfer progress; SmartDriveSync's FileHttpClientListener hands it to WPF's
    /// Application.Current, which Mono lacks.
    /// </summary>
    internal sealed class RecordingListener : IFileHttpClientListener
    {
        internal List<FileHttpClientProgress> Progress { get; } = new List<FileHttpClientProgress>();

        public void FileHttpClientProgressChanged(FileHttpClientProgress newProgress) => this.Progress.Add(newProgress);
    }
}
