namespace Tests.ServerAccess
{
    using System;
    using System.IO;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.PcSync.Logic.Sync.Common;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts;
    using JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses;
    using JalneTia.PcSync.Logic.Sync.ServerAccess;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;
    using JalneTia.PcSync.Logic.Sync.ServerScan.Contracts.Node;
    using JalneTia.PcSync.Logic.Utilities.FileSystem;
    using JalneTia.PcSync.Logic.Utilities.Json;
    using Tests.RestFs;

    /// <summary>
    /// The server access classes wired as SyncWorkerConfigurator and ShareOperationsConfigurator
    /// wire them, in front of the stand-in server with a signed-in account and its storage.
    /// </summary>
    internal sealed class ServerAccessSetup : IDisposable
    {
        internal const string ShareUriFormat = "https://share.example.com/{0}?user={1}";

        internal static readonly Utc Created = Utc.FromUnixTimeMilliSeconds(1500000000000);

        internal static readonly Utc Modified = Utc.FromUnixTimeMilliSeconds(1600000000000);

        internal ServerAccessSetup()
        {
            this.StandIn = new StandIn();
            this.RestFs = this.StandIn.ConnectWithStorage();
            var jsonService = new JsonService();
            this.RequestCreation = new RestFsRequestCreation(jsonService, new ResourcePathValidator());
            var serverExceptionMapper = new ServerExceptionMapper();
            this.Inspector = new ServerInspector(this.RestFs, serverExceptionMapper, this.AbortForwarder, this.RequestCreation);
            var fileHttpClient = new FileHttpClient(this.RestFs.Context, new FileCdashComputer(), new RestFsResponseParser(new JsonService()), this.Listener);
            this.DownloadArea = new DownloadArea(Path.Combine(this.StandIn.Folder, "user"));
            this.TransferDir = new TransferDir(Path.Combine(this.StandIn.Folder, "transfer"));
            this.Operations = new ServerOperations(
                this.RestFs, this.RequestCreation, this.Inspector, serverExceptionMapper, fileHttpClient, this.DownloadArea, this.TransferDir, new RenameCandidateGenerator(), this.AbortForwarder);
            this.Shares = new ShareOperations(this.RestFs, this.RequestCreation, this.AbortForwarder, new ShareUriBuilder(ShareUriFormat, StandIn.UserName), "!ano");
        }

        internal StandIn StandIn { get; }

        internal IRestFs RestFs { get; }

        internal RestFsRequestCreation RequestCreation { get; }

        internal AbortForwarder AbortForwarder { get; } = new AbortForwarder();

        internal RecordingListener Listener { get; } = new RecordingListener();

        internal DownloadArea DownloadArea { get; }

        internal TransferDir TransferDir { get; }

        internal ServerInspector Inspector { get; }

        internal ServerOperations Operations { get; }

        internal ShareOperations Shares { get; }

        internal IContext Context { get; } = new Context("/");

        /// <summary>
        /// The account's ROOT folder on the stand-in's disk.
        /// </summary>
        internal string RootFolder => Path.Combine(this.StandIn.Server.DataFolder, StandIn.UserName, "ROOT");

        internal static Resource ResourceOf(IServerScanNode node)
        {
            return new Resource(node.Data.ResourceType, node.Data.ResourceId);
        }

        /// <summary>
        /// The folder's child of that name, as the server lists it now.
        /// </summary>
        internal IServerScanNode Child(Resource folder, string name)
        {
            return this.Inspector.InspectResource(this.Context, folder).GetChildNode(name);
        }

        internal UploadResult UploadNew(Resource folder, string name, string content)
        {
            return this.Operations.UploadFileFromTransferAreaIfDestinationFileMissing(this.Context, folder, name, this.ToTransferDir(content), name, Created, Modified);
        }

        internal string ToTransferDir(string content)
        {
            string localPath = Path.Combine(this.StandIn.Folder, "local.txt");
            File.WriteAllText(localPath, content);
            return this.TransferDir.CopyToTransferDir(localPath);
        }

        public void Dispose()
        {
            this.StandIn.Dispose();
        }
    }
}
