/*
 * Builds the server access objects a test calls, all in front of one StandIn server whose account
 * already has its storage: a connected IRestFs, an inspector, a FileHttpClient reporting to a
 * RecordingListener, a download area and a transfer dir under the test folder, ServerOperations
 * and share operations. The inspector, the operations and the shares share one AbortForwarder, so
 * a single Abort reaches all three. The helpers create folders, upload text and look up a folder's
 * child by name through those same objects. Dispose removes the StandIn together with every folder
 * below it.
 */
namespace Tests.ServerAccess
{
    using System;
    using System.IO;
    using JalneTia.Communication.RestFs;
    using JalneTia.Communication.RestFs.HttpClient;
    using JalneTia.PcSync.CrossCutting.DependenciesConfiguration;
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
    /// The server access classes in front of the stand-in server with a signed-in account and its
    /// storage: the inspector and share operations from ServerInspectorConfigurator and
    /// ShareOperationsConfigurator, the server operations wired as SyncWorkerConfigurator wires
    /// them.
    /// </summary>
    internal sealed class ServerAccessSetup : IDisposable
    {
        /// <summary>
        /// Fixed times handed to every upload, so tests can compare them with what a scan reads
        /// back.
        /// </summary>
        internal static readonly Utc Created = Utc.FromUnixTimeMilliSeconds(1500000000000);

        internal static readonly Utc Modified = Utc.FromUnixTimeMilliSeconds(1600000000000);

        internal ServerAccessSetup()
        {
            // ConnectWithStorage first has the quota provider create the account's storage and
            // then signs in. Its session id is reused below for the inspector and the shares.
            this.StandIn = new StandIn();
            this.RestFs = this.StandIn.ConnectWithStorage();
            var jsonService = new JsonService();
            this.Inspector = this.ConnectInspector(this.RestFs.Context.SessionId);
            this.FileHttpClient = new FileHttpClient(this.RestFs.Context, new FileCdashComputer(), new RestFsResponseParser(new JsonService()), this.Listener);
            // Both areas lie below the StandIn folder, so its Dispose deletes them as well.
            this.DownloadArea = new DownloadArea(Path.Combine(this.StandIn.Folder, "user"));
            this.TransferDir = new TransferDir(Path.Combine(this.StandIn.Folder, "transfer"));
            this.Operations = new ServerOperations(
                this.RestFs, new RestFsRequestCreation(jsonService, new ResourcePathValidator()), this.Inspector, new ServerExceptionMapper(), this.FileHttpClient,
                this.DownloadArea, this.TransferDir, new RenameCandidateGenerator(), this.AbortForwarder);
            // The user settings carry only the user name, the single value set here.
            this.Shares = new ShareOperationsConfigurator(this.StandIn.Settings, new UserSettings { UserName = StandIn.UserName }, new RecordingTracking())
                .Configure(this.AbortForwarder, "!ano", this.RestFs.Context.SessionId);
        }

        internal StandIn StandIn { get; }

        internal IRestFs RestFs { get; }

        internal AbortForwarder AbortForwarder { get; } = new AbortForwarder();

        internal RecordingListener Listener { get; } = new RecordingListener();

        internal IFileHttpClient FileHttpClient { get; }

        internal DownloadArea DownloadArea { get; }

        internal TransferDir TransferDir { get; }

        internal IServerInspector Inspector { get; }

        internal ServerOperations Operations { get; }

        internal IShareOperations Shares { get; }

        /// <summary>
        /// The context with path "/" that every inspector and operation call in the tests receives.
        /// </summary>
        internal IContext Context { get; } = new Context("/");

        /// <summary>
        /// The account's ROOT folder on the stand-in's disk.
        /// </summary>
        internal string RootFolder => Path.Combine(this.StandIn.Server.DataFolder, StandIn.UserName, "ROOT");

        /// <summary>
        /// Builds another inspector on any session id; the failure test passes an id the server
        /// never issued.
        /// </summary>
        internal IServerInspector ConnectInspector(string sessionId)
        {
            return new ServerInspectorConfigurator().Configure(this.StandIn.Settings, new RecordingTracking(), this.AbortForwarder, StandIn.UserName, sessionId);
        }

        internal static Resource ResourceOf(IServerScanNode node)
        {
            return new Resource(node.Data.ResourceType, node.Data.ResourceId);
        }

        /// <summary>
        /// The folder's child of that name, as the server lists it now.
        /// </summary>
        internal IServerScanNode Child(Resource folder, string name)
        {
            // Lists the whole folder again on each call, so the result includes changes made since
            // any earlier scan.
            return this.Inspector.InspectResource(this.Context, folder).GetChildNode(name);
        }

        /// <summary>
        /// A new folder in ROOT, as the server lists it then.
        /// </summary>
        internal IServerScanNode CreateFolder(string name)
        {
            // Throws PreconditionFailedSyncException when the name already exists, as the tests
            // show, so each name can be created only once per test.
            this.Operations.CreateDirectoryIfMissing(this.Context, Resource.Root, name);
            return this.Child(Resource.Root, name);
        }

        internal UploadResult UploadNew(Resource folder, string name, string content)
        {
            // Copies the content into the transfer dir, then uploads it only if the folder has no
            // file of that name, sending the fixed Created and Modified times with it.
            return this.Operations.UploadFileFromTransferAreaIfDestinationFileMissing(this.Context, folder, name, this.ToTransferDir(content), name, Created, Modified);
        }

        internal string ToTransferDir(string content)
        {
            // Every call rewrites the same local.txt. The upload reads the copy in the transfer
            // dir, and one test asserts that this folder is empty afterwards.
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
